/*
 * Models one step in a consultation progress display: its index, name, numeric state and a state
 * text looked up in a number-to-label dictionary. Assigning QueueCountdown starts a one-second
 * timer whose handler subtracts a second through that same setter, so every tick rebuilds the text
 * as label plus minutes:seconds and notifies it. Setting StepState above 1 stops the timer and
 * clears the built text, letting StrStepState fall back to the bare label. GetNextState reads the
 * same dictionary to pick the following state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using SyreTia.Log;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.Imp;
using LORVETRO.Trade.ERP.Entries;
using SyreTia.Utility;
using System.Timers;

namespace DradaRio.Business
{
    /// <summary>
    /// 咨询进度的一个item
    /// </summary>
    public class ConsultProgressItem : NotifyPropertyBase
    {
        /// <summary>
        /// 最大的状态位
        /// </summary>
        public const int MaxStateIndex = 99;

        /// <summary>
        /// No SynchronizingObject is set, so Elapsed, and with it the countdown setter and its
        /// notifications, runs on a thread-pool thread rather than the UI thread.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Set true only by the QueueCountdown setter and false only by the StepState setter, so
        /// Start and Stop are each called once per run.
        /// </summary>
        bool isTimerRun = false;
        private Dictionary<int, string> stepStateDic = null;
        /// <summary>
        /// 定时器事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Decrementing stops once less than one second is left, but the timer keeps firing
            // until StepState goes above 1.
            if (QueueCountdown >= new TimeSpan(0, 0, 1))
            {
                // Goes through the setter so each tick also rebuilds and notifies the state text,
                // e.g. 02:05 becomes 02:04.
                QueueCountdown = QueueCountdown.Subtract(new TimeSpan(0, 0, 1));
            }
            
        }
        public ConsultProgressItem(int index, string name, int state, Dictionary<int,string> dic = null)
        {
            _stepIndex = index;
            _stepName = name;
            _stepState = state;
            stepStateDic = new Dictionary<int, string>();
            // A null or empty dictionary falls back to labels for 0, 1 and 2; otherwise the
            // entries are copied, so later edits to the caller's dictionary do not reach this
            // item.
            if (dic == null || dic.Count == 0)
            {
                stepStateDic.Add(0, "准备中");
                stepStateDic.Add(1, "执行中");
                stepStateDic.Add(2, "已完成");
            }
            else
            {
                foreach (KeyValuePair<int,string> para in dic)
                {
                    stepStateDic.Add(para.Key, para.Value);
                }
            }

            timer.Interval = 1000;
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);        
        }

        private int _stepIndex = 1;
        /// <summary>
        /// 步骤下标
        /// </summary>
        public int StepIndex
        {
            get
            {
                return _stepIndex;
            }
            set
            {
                _stepIndex = value;
                this.Notify<ConsultProgressItem>(x => x.StepIndex);
            }
        }

        private string _stepName;
        /// <summary>
        /// 步骤名称
        /// </summary>
        public string StepName
        {
            get
            {
                return _stepName;
            }
            set
            {
                _stepName = value;
                this.Notify<ConsultProgressItem>(x => x.StepName);
            }
        }

        private int _stepState;
        /// <summary>
        /// 步骤状态：0表示未开始咨询；1表示执行中；2表示已完成
        /// </summary>
        public int StepState
        {
            get
            {
                return _stepState;
            }
            set
            {
                // Any state above 1, which with the default labels is the completed one, ends the
                // countdown.
                if (value > 1 && isTimerRun)
                {
                    isTimerRun = false;
                    timer.Stop();
                }
                _stepState = value;
                // Until the next tick, the getter shows the new state's plain label.
                _strStepState = "";// 状态值改变 就重置  走默认逻辑
                
                this.Notify<ConsultProgressItem>(x => x.StepState);
                this.Notify<ConsultProgressItem>(x => x.StrStepState);
            }
        }

        private bool _isLastItem;
        /// <summary>
        /// 标识是否是最后一个item，如果是最后一个，则不要显示￫这个小箭头
        /// </summary>
        public bool IsLastItem
        {
            get
            {
                return _isLastItem;
            }

            set
            {
                _isLastItem = value;
                this.Notify<ConsultProgressItem>(x => x.IsLastItem);
            }
        }


        private TimeSpan _queueCountdown;
        /// <summary>
        /// 队列倒计时
        /// </summary>
        public TimeSpan QueueCountdown
        {
            get
            {
                return _queueCountdown;
            }

            set
            {

                // Any assignment starts the timer if it is idle, including one made after
                // StepState stopped it.
                if (!isTimerRun)
                {
                    isTimerRun = true;
                    timer.Start();
                }
                _queueCountdown = value;
                // A state with no label keeps the previous text; only the notification is raised.
                if (stepStateDic.ContainsKey(_stepState))
                {
                    // E.g. 125 seconds in state 1 gives "执行中 02:05"; -90 seconds gives 01:30 with
                    // no sign, because GetAbsTimeStr drops it.
                    if (_queueCountdown.TotalHours < 1)
                    {
                        _strStepState = string.Format("{0} {1}:{2}", stepStateDic[_stepState], GetAbsTimeStr(_queueCountdown.Minutes),GetAbsTimeStr(_queueCountdown.Seconds));
                    }
                    else // 大于1小时就固定 59:59
                    {
                        _strStepState = stepStateDic[_stepState] +" 59:59";
                    }
                }
               
                this.Notify<ConsultProgressItem>(x => x.StrStepState);
            }
        }
        
        private string GetAbsTimeStr(int nTime)
        {
            // 5 gives "05", and -7 gives "07".
            return Math.Abs(nTime).ToString("D2");
        }

        string _strStepState;
        /// <summary>
        /// 属于状态值值多个状态值 那么需要显示的字符串
        /// </summary>
        public string StrStepState
        {
            get
            {
                // Empty means no countdown text has been built since the last state change, so the
                // dictionary label, or "" for an unlabelled state, is shown.
                if (string.IsNullOrEmpty(_strStepState))
                {
                    if (stepStateDic.ContainsKey(_stepState))
                    {
                        return stepStateDic[_stepState];
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return _strStepState;
                }
               
            }
            set
            {
                _strStepState = value;
                this.Notify<ConsultProgressItem>(x => x.StrStepState);
            }
        }

        double _lineWidth;
        /// <summary>
        /// 进度条宽度
        /// </summary>
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                this.Notify<ConsultProgressItem>(x => x.LineWidth);
            }
        }

        /// <summary>
        /// 获取下一个状态值
        /// </summary>
        /// <returns></returns>
        public int GetNextState()
        {
            // Finds the smallest key above the current state, or -1 if there is none; with the
            // default labels, 0 gives 1, 1 gives 2 and 2 gives -1.
            var query = stepStateDic.Where(para => para.Key > _stepState);
            var nextItem = query.Where(para => para.Key == query.Min(o => o.Key));
            var hasNextItem = nextItem.FirstOrDefault();

            if (nextItem.Count() >0)
            {
                return hasNextItem.Key;
            }
            return -1;
        }
    }
}
