/*
 * FlowUINode describes one flow's screen entry: its flow name, display name, visibility, and
 * whether it is a main screen. FlowShowUINode keeps a single static list of these entries, shared
 * across the program.
 */
using System.Collections.Generic;

namespace DradaRio.Flow
{
    public class FlowUINode
    {
        private string _FlowName="";
        private string _ShowName="";
        private bool _IsShow;
        private bool _IsMain = true;//默认定义为主界面 
        public string FlowName
        {
            get
            {
                return _FlowName;
            }
            set
            {
                _FlowName = value;
            }
        }
        public string ShowName
        {
            get
            {
                return _ShowName;
            }
            set
            {
                _ShowName = value;
            }
        }
        public bool IsShow
        {
            get
            {
                return _IsShow;
            }
            set
            {
                _IsShow = value;
            }
        }

        public bool IsMain
        {
            get
            {
                return _IsMain;
            }
            set
            {
                _IsMain = value;
            }
        }
    }
    /// <summary>
    /// 主界面/阅读视图
    /// </summary>
    public class FlowShowUINode
    {
        /// <summary>
        /// Static and created once. The setter replaces the list for every caller, and anyone
        /// holding the old list keeps seeing the old one.
        /// </summary>
        private static List<FlowUINode> _UINodeNames =new List<FlowUINode>();
        public static List<FlowUINode> UINodeNames
        {
            get { return FlowShowUINode._UINodeNames; }
            set { FlowShowUINode._UINodeNames = value; }
        }
    }
}
