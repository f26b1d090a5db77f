/*
 * Raises PropertyChanged for a property named by a string or by a lambda such as x => x.Name. The
 * lambda overloads take the member name from the expression tree and forward it to Notify(string),
 * so renaming a property also renames the notification.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace SyreTia.Utility
{
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Handles a direct member access, and a conversion wrapped around one, which is the form a
        /// value-type property takes when the lambda returns object. Any other body yields an empty
        /// name, and a conversion of something other than a member access throws
        /// NullReferenceException.
        /// </summary>
        private string GetPropertyName<T, U>(Expression<System.Func<T, U>> exp)
        {
            string propertyName = "";

            if (exp.Body is MemberExpression)
            {
                propertyName = ((MemberExpression)exp.Body).Member.Name;
            }
            else if (exp.Body is UnaryExpression)
            {
                propertyName = (((UnaryExpression)exp.Body).Operand as MemberExpression).Member.Name;
            }

            return propertyName;
        }
        private string GetPropertyName<T>(Expression<System.Func<T>> exp)
        {
            string propertyName = "";

            if (exp.Body is MemberExpression)
            {
                propertyName = ((MemberExpression)exp.Body).Member.Name;
            }
            else if (exp.Body is UnaryExpression)
            {
                propertyName = (((UnaryExpression)exp.Body).Operand as MemberExpression).Member.Name;
            }
            return propertyName;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void Notify(string propertyName)
        {
            // Nothing is raised without subscribers. For WPF bindings, an empty name, such as one
            // from an unrecognised lambda, means that all properties changed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void Notify<T, U>(Expression<System.Func<T, U>> exp)
        {
            this.Notify(GetPropertyName(exp));
        }
        /// <summary>
        /// T is only the lambda's parameter type, so callers name it explicitly, as in
        /// Notify&lt;MyViewModel&gt;(x =&gt; x.Count). The property's type then selects among these
        /// overloads, and the object overload takes the other types through boxing.
        /// </summary>
        public void Notify<T>(Expression<System.Func<T, string>> exp)
        {
            this.Notify(GetPropertyName(exp));
        }
        public void Notify<T>(Expression<System.Func<T, int>> exp)
        {
            this.Notify(GetPropertyName(exp));
        }
        public void Notify<T>(Expression<System.Func<T, decimal>> exp)
        {
            this.Notify(GetPropertyName(exp));
        }
        public void Notify<T>(Expression<System.Func<T, uint>> exp)
        {
            this.Notify(GetPropertyName(exp));
        }
        public void Notify<T>(Expression<System.Func<T, object>> exp)
        {
            this.Notify(GetPropertyName(exp));
        }
        public void Notify<T>(Expression<System.Func<T, bool>> exp)
        {
            this.Notify(GetPropertyName(exp));
        }
    }
}
