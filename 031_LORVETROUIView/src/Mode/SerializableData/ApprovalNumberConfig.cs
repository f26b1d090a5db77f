/*
 * XML-serializable list of approval number strings. The list sits in an ApprovalNumbers element,
 * and each entry's text content becomes its innerText.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVETRO.UI.View.Mode.SerializableData
{
    [XmlType(TypeName ="Config")]
    [Serializable]
    public class ApprovalNumberConfig
    {
        [XmlArray("ApprovalNumbers")]
        public List<ApprovalNumberItem> ApprovalNumbers { get; set; }

    }

    [XmlType(TypeName = "ApprovalNumberItem")]
    [Serializable]
    public class ApprovalNumberItem
    {
        [XmlText]
        public string innerText { get; set; }


    }
}
