/*
 * Holds one progress-bar entry for a step: the text to show, its position, and a per-instance map
 * from integer keys to state strings.
 */
using System;
using System.Collections.Generic;

namespace DradaRio.Flow
{
    /// <summary>
    /// 步骤的进度条信息
    /// </summary>
    public class StepBarInfo
    {
        
        private string _BarName = "";//进度条需要显示的信息
        private int _Index;//进度条的顺序号

        public string BarName //流程名称
        {
            get
            {
                return _BarName;
            }
            set
            {
                _BarName = value;
            }
        }
        public int Index//显示进度条的顺序号，一定从0开始
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }
        /// <summary>
        /// A public field created with each instance, so every bar has its own dictionary, and it
        /// is never null unless reassigned.
        /// </summary>
        public Dictionary<int, string> stateDic = new Dictionary<int, string>();
    }
   
}
