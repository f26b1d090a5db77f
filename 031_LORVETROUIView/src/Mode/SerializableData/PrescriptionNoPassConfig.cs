/*
 * XML-serializable tree of reasons for not passing a prescription. The root holds the top-level
 * nodes. Each node writes Reason and Annotation as attributes and holds its own child list, so the
 * tree can nest to any depth; both levels use the PrescriptionNoPassNodeS element name.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVETRO.UI.View.Mode.SerializableData
{
    [XmlRoot(ElementName = "PrescriptionNoPassConfig")]
    [Serializable]
    public class PrescriptionNoPassConfig
    {
        [XmlArray("PrescriptionNoPassNodeS")]
        public List<PrescriptionNoPassNode> PrescriptionNoPassNodes { get; set; }

    }




    [XmlType(TypeName = "PrescriptionNoPassNode")]
    [Serializable]
    public class PrescriptionNoPassNode : ObservableObject
    {
        /// <summary>
        /// Level and Index have no XML attributes, so XmlSerializer writes them as child elements,
        /// not attributes.
        /// </summary>
        public int Level { get; set; }
        public int Index { get; set; }

        [XmlAttribute("Reason")]
        public string Reason { get; set; }
        /// <summary>
        /// Annotation starts empty and is the only property here that raises PropertyChanged.
        /// </summary>
        private string annotation = "";
        [XmlAttribute("Annotation")]
        public string Annotation { get { return annotation; }
            set {
                annotation = value;
                this.RaisePropertyChanged(() => Annotation);
            } }

        [XmlArray("PrescriptionNoPassNodeS")]
        public List<PrescriptionNoPassNode> PrescriptionNoPassNodes { get; set; }


    }

}
