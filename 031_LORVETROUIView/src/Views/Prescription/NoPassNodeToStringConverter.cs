/*
 * Formats a PrescriptionNoPassNode and its child reasons as one display line for WPF bindings;
 * converting back throws NotSupportedException.
 */
using SyreTia.Utility;
using LORVETRO.UI.View.Mode.SerializableData;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace LORVETRO.UI.View.Views.Prescription
{
    public class NoPassNodeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Builds the node's index, '、', its reason and ':', then, for each child that has a
        /// reason, a space, the child's index from NumberConvertHelper, the reason and ';'. A null
        /// or non-node value gives an empty string, and a node with a null reason gives only
        /// "index、".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as PrescriptionNoPassNode;
            StringBuilder sb = new StringBuilder();
            if (item != null)
            {
                sb.Append(item.Index.ToString());
                sb.Append('、');
                if (item.Reason != null)
                {
                    sb.Append(item.Reason);
                    sb.Append(':');
                    if (item.PrescriptionNoPassNodes?.Count > 0)
                    {
                        foreach (var child in item.PrescriptionNoPassNodes)
                        {
                            if (child?.Reason != null)
                            {
                                sb.Append(' ');
                                sb.Append(NumberConvertHelper.IntToString(child.Index));
                                sb.Append(child.Reason);
                                sb.Append(';');
                            }
                        }
                    }
                    // Drops one trailing separator: the last ';' when children were written, or
                    // the ':' when none were. For index 2 and reason A with no children, "2、A:"
                    // becomes "2、A".
                    if (sb[sb.Length - 1] == ';' || sb[sb.Length - 1] == ':')
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                }
            }
            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
