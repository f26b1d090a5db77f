/*
 * Drives the consultation progress bar: one shared instance keeps a dictionary of progress steps
 * keyed by step index and moves the active step through its states. SDK callbacks reach
 * ChangeConsultState through the ConsultSdkCallback delegate, and a "StartTalk" Messenger message
 * reaches OnConnectDoctor. Each picks a target from the event and the consult mode, then calls
 * DoNextByState or PharDoNext, which repeat DoNext until that target is reached. DoNext raises the
 * active step's state and, once it reaches 99, marks the next higher key Doing. Until some step is
 * neither NotDo nor 99, CurrentItem is null and no step changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using JalriNix;

namespace BriviNex.VisualCall
{
    /// <summary>
    /// 处理咨询过程中各个状态以及通知每个状态变化的类
    /// </summary>
    public class ConsultBussinessControl
    {
        #region --属性--
        /// <summary>
        /// 咨询经过该几个步骤后，系统自动继续后面的进度
        /// </summary>
        private const int MaxStep = 20;
        /// <summary>
        /// 用来进行等待咨询医师操作的进度自动累加时的等待时间，单位秒，目前为2分钟
        /// </summary>
        public const int WaitSecond = 2 * 60;

        /// <summary>
        /// 药师显示咨询进度条时，需要通过这个委托把回调给BriviNex.PC.Model包中的 SDKCallbackData 进行关联。
        /// </summary>
        public Action<ConsultSDKCallbackData> ConsultSdkCallback;

        /// <summary>
        /// Shared lock object for the Instance getter, so the singleton is created at most once.
        /// </summary>
        private static object SyncRoot = new object();
        private static ConsultBussinessControl instance;
        /// <summary>
        /// 单一模式实例属性
        /// </summary>
        public static ConsultBussinessControl Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // Runs only while SyncRoot is held and instance is still null, so the
                        // constructor, and with it the callback and Messenger registrations, runs
                        // once.
                        System.Threading.Interlocked.CompareExchange<ConsultBussinessControl>(ref instance, new ConsultBussinessControl(), null);
                    }
                }

                return instance;
            }
        }


        /// <summary>
        /// Guards progressItems and each item's StepState. Built with the default constructor, it
        /// allows no recursion, so CurrentItem, which takes the read lock, must not be read while
        /// DoNext, InitProgress or SetWidth hold the write lock.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim readWriteLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// 读写锁定对象
        /// </summary>
        private System.Threading.ReaderWriterLockSlim ReadWriteLock
        {
            get { return readWriteLock; }
            set { readWriteLock = value; }
        }

        /// <summary>
        /// 药师给医师打电话的回调对象
        /// </summary>
        public Action<ConsultLogCallbackData> ConsultLogCallback;

        /// <summary>
        /// 当前咨询类型
        /// </summary>
        public ValmeViaType ConsultType
        {
            get 
            {
                // Stored on ConsultBusinessDmn rather than here, so the IState value that
                // InitProgress writes is what every mode check below reads.
                return ConsultBusinessDmn.Instance.ConsultType;
            }
        }

        /// <summary>
        /// Keys are step indexes. DoNext finds the following step by the smallest key above the
        /// current item's StepIndex, so the code relies on each key matching its item's StepIndex.
        /// </summary>
        private Dictionary<int,ConsultProgressItem> progressItems=new Dictionary<int,ConsultProgressItem>();
        /// <summary>
        /// 获取当前进度条元素集合
        /// </summary>
        public Dictionary<int,ConsultProgressItem> ProgressItemDic { get { return progressItems; } }
        /// <summary>
        /// 获取当前正在执行中的进度条
        /// </summary>
        public ConsultProgressItem CurrentItem 
        {
            get
            {
                try
                {
                    ReadWriteLock.EnterReadLock();                   
                    // The active step is the first entry that is neither NotDo nor 99 (finished).
                    // If there is none, FirstOrDefault yields a default pair whose Value is null,
                    // and every caller treats that as no active step.
                    var reference = progressItems.Where(para => para.Value.StepState != (int)ConsultProgressState.NotDo 
                        && para.Value.StepState != 99).FirstOrDefault();
                    return reference.Value;
                }
                finally 
                {
                    ReadWriteLock.ExitReadLock();
                }
            }
        }
        /// <summary>
        /// 获取当前进度条元素集合
        /// </summary>
        public IEnumerable<ConsultProgressItem> ProgressItemList
        {
            get
            {
                try
                {
                    ReadWriteLock.EnterReadLock();
                    return progressItems.Select(para => para.Value);
                }
                finally
                {
                    ReadWriteLock.ExitReadLock();
                }
            }
        }
        #endregion

        #region --方法--
        /// <summary>
        /// 构造
        /// </summary>
        private ConsultBussinessControl()
        {
            // Removing before adding keeps ChangeConsultState attached to ConsultSdkCallback only
            // once, so each SDK callback invoked through that delegate advances the bar once.
            ConsultSdkCallback -= ChangeConsultState;
            ConsultSdkCallback += ChangeConsultState;
            // Same pattern for the "StartTalk" token: a string message sent with it reaches
            // OnConnectDoctor once.
            Messenger.Default.Unregister<string>(this, "StartTalk", OnConnectDoctor);
            Messenger.Default.Register<String>(this, "StartTalk", OnConnectDoctor);
        }
        /// <summary>
        /// 析构
        /// </summary>
        ~ConsultBussinessControl()
        {
            // Drops the same two registrations the constructor made.
            ConsultSdkCallback -= ChangeConsultState;
            Messenger.Default.Unregister<string>(this, "StartTalk", OnConnectDoctor);
        }
        /// <summary>
        /// 开始进行咨询前，初始化进度及当前状态
        /// </summary>
        public void InitProgress()
        {
            try
            {
                ReadWriteLock.EnterWriteLock();
                // Each restart switches to IState mode, so the handlers below take their IState
                // branches until ConsultBusinessDmn.ConsultType is set again.
                ConsultBusinessDmn.Instance.ConsultType = ValmeViaType.IState;
                // Picks the smallest key as the first step. With keys 1, 2 and 3, step 1 becomes
                // Doing and steps 2 and 3 are reset to NotDo, which makes step 1 the CurrentItem.
                var reference = progressItems.Where(para => para.Key == progressItems.Min(o => o.Key));
                var item = reference.FirstOrDefault();
                item.Value.StepState = (int)ConsultProgressState.Doing;
                reference = progressItems.Where(para => para.Key != item.Key);
                foreach (var value in reference)
                {
                    value.Value.StepState = (int)ConsultProgressState.NotDo;
                }
            }
            finally
            {
                ReadWriteLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// 计算进度条中各个按钮的间距
        /// </summary>
        /// <param name="totalWidth">进度条的总长度</param>
        public void SetWidth(double totalWidth)
        {
            try
            {
                ReadWriteLock.EnterWriteLock();
                if (progressItems == null || progressItems.Count <= 0)
                {
                    return;
                }

                // This projection is lazy, so it is read after the last item has been flagged
                // below, and IsLastItem is current when the loop checks it.
                var values = progressItems.Select((para) => { return para.Value; });
                var key = progressItems.Max(x => x.Key);
                // Only the item with the highest key is flagged and given zero LineWidth.
                progressItems[key].IsLastItem = true;//最后一个不需要显示连接线
                progressItems[key].LineWidth = 0;

                double widthTemp = 0;
                if (progressItems.Count() > 1)
                {
                    // Each button is 136 wide, and the width left over is split evenly over the
                    // gaps between buttons. Example: totalWidth 1000 with 4 items gives (1000 -
                    // 4*136) / 3 = 152 per line.
                    widthTemp = totalWidth - progressItems.Count() * 136;//按钮宽度
                    widthTemp = widthTemp / (progressItems.Count() - 1);
                }
                // With a single item, or when the buttons alone fill totalWidth, widthTemp is not
                // positive and the existing LineWidth values stay as they are.
                if (widthTemp > 0)
                {
                    foreach (var val in values)
                    {
                        if (val.IsLastItem == false)
                        {
                            val.LineWidth = widthTemp;
                        }
                    }
                }
            }
            finally
            {
                ReadWriteLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// 转入咨询后，改变进度条状态
        /// </summary>
        /// <param name="callbackData"></param>
        public void ChangeConsultState(ConsultSDKCallbackData callbackData)
        {
            // With no active step the bar is not running, so the event is ignored.
            if (CurrentItem == null)
            {
                return;
            }
            switch (callbackData.PEvent)
            {
                #region --关于排队情况--
                // A queue change restarts the bar at the first step and gives that step a
                // countdown of two minutes per queued position.
                case PharmacistEvent.P_ON_MATCH_USER_CHANGE://匹配变化
                    var matchJson = JsonDeal.JsonToObject<ConsultMatchChangeJson>(callbackData.json_val);
                    if (matchJson == null)
                    {
                        return;
                    }
                    this.InitProgress();
                    // WaitSecond * 1000 * 1000 * 10 converts seconds into 100-nanosecond TimeSpan
                    // ticks, computed as long through 1000L. For queued 3 this is 120 * 10,000,000
                    // * 3 ticks, a six-minute countdown.
                    this.CurrentItem.QueueCountdown = new TimeSpan(WaitSecond * 1000L * 1000 * 10 * matchJson.queued);
                    break;
                #endregion
                #region --关于电话接入时--
                case PharmacistEvent.P_ON_CONNECT_SERVER://药典连接客户端
                    // In IState mode, step 1 is advanced only until its state passes Doing, and
                    // only while GetNextState reports that it still has a next state (not -1).
                    if (ConsultType == ValmeViaType.IState && 
                        CurrentItem != null && CurrentItem.StepIndex == 1//处于电话接通状态
                        && CurrentItem.GetNextState() != -1)//还没有处于最后一个状态
                    {
                        DoNextByState((int)ConsultProgressState.Doing);
                    }
                    break;
                case PharmacistEvent.P_ON_START_TALK://开始通话
                    OnConnectDoctor(null);
                    break;
                case PharmacistEvent.P_ON_FIND_DOCTOR://开始接入医师
                    if (ConsultType == ValmeViaType.IState)
                    {
                        // Step 1 is raised until its state exceeds 2, so the doctor counts as both
                        // found and connected.
                        if (CurrentItem != null && CurrentItem.StepIndex == 1 && CurrentItem.StepState <= 2)//如果是正在等待咨询医师
                        {
                            DoNextByState(2);//算做接入完毕一起执行完成。
                        }
                    }
                    else
                    {
                        // Outside IState, PharDoNext acts only in Fast mode and otherwise returns
                        // false, leaving the bar as it is.
                        this.PharDoNext((int)ConsultProgressState.Doing);//快速模式，直接跳转到下一步
                    }
                    break;
                case PharmacistEvent.P_ON_CONN_QUIT://医生离开
                    if (ConsultType == ValmeViaType.IState)
                    {
                        if (CurrentItem != null && CurrentItem.StepIndex == 2)//如果是正在接入中
                        {
                            // Target 99 runs DoNext until step 2 is finished and the next higher
                            // step becomes Doing.
                            DoNextByState(99);//一起完成执行。
                        }
                    }
                    else
                    {
                        this.PharDoNext(2);//快速模式，直接跳转到下一步
                    }
                    break;
                case PharmacistEvent.P_ON_CONNECT_DOCTOR_SERVER://咨询医师监控分析服务器连接成功
                    // This event does not check ConsultType here, because PharDoNext itself does
                    // nothing outside Fast mode.
                    this.PharDoNext(3);//快速模式，直接跳转到下一步
                    break;
                #endregion
                #region --关于结束情况--
                case PharmacistEvent.P_CONSULT_OVER://咨询结束
                    if (ConsultType == ValmeViaType.IState)
                    {
                        if (CurrentItem != null && CurrentItem.StepIndex == 2)//如果是正在通话中
                        {
                            DoNextByState(99);//直接咨询结束执行完成。
                        }
                    }
                    break;
                #endregion
                default:
                    break;
            }
        }
        /// <summary>
        /// 根据状态计算几个步骤执行，并执行到对应步骤的状态 执行
        /// </summary>
        /// <param name="iState"></param>
        private void DoNextByState(int iState)
        {
            if (CurrentItem == null)
                return;
            // The step index is captured once so the loop can tell when DoNext has moved on to a
            // later step.
            var iStep = CurrentItem.StepIndex;//当前步骤序号
            // MaxStep caps the loop at 20 DoNext calls, so a step whose GetNextState keeps
            // returning a value that changes nothing cannot loop forever.
            for (int i = 0; i < MaxStep; i++)
            {
                // Stops when no step is active, when a later step has become active, or when the
                // state exceeds iState. Example: at step 2 with iState 99, DoNext runs until step
                // 2 reaches 99 and the next step becomes Doing, and then the index test ends the
                // loop.
                if (CurrentItem == null || CurrentItem.StepIndex > iStep || CurrentItem.StepState > iState) //如果步骤跳转导致步骤超过结束步骤
                {
                    break;
                }
                DoNext();
            }
        }
        /// <summary>
        /// 执行下一步
        /// </summary>
        public void DoNext()
        {
            // Read before the write lock is taken, since CurrentItem takes the read lock and the
            // lock forbids recursion.
            var item = CurrentItem;
            if (item == null)
            {
                return;
            }
            try
            {
                ReadWriteLock.EnterWriteLock();

                // GetNextState decides the transition: a value from 1 to 98 is a further state
                // within the same step, and 99 finishes the step.
                var nextState = item.GetNextState();
                if (0 < nextState && nextState < 99)//如果是0，代表当前不是可操作状态，如果是99，代表当前步骤已经完成
                {
                    item.StepState = nextState;//直接进入下一个状态
                }
                else
                {
                    if (nextState == 99)
                    {
                        item.StepState = nextState;//99代表当前步骤完成
                    }
                    // A finished last step has no later step to start. Returning inside try still
                    // releases the lock through finally, but the log line is skipped.
                    if (item.IsLastItem)
                    {                    
                        return;
                    }
                    // The next step is the smallest key above the current StepIndex, so any gap in
                    // the keys is skipped over.
                    var laterItems = progressItems.Where(para => para.Key > item.StepIndex);
                    var key = laterItems.Min(para2 => para2.Key);
                    if (progressItems.ContainsKey(key))
                        progressItems[key].StepState = (int)ConsultProgressState.Doing;
                }                
            }
            finally
            {
                ReadWriteLock.ExitWriteLock();
            }
            // Logged after the lock is released, because CurrentItem reads under the read lock. At
            // this point it names the step that is now active.
            PelveNo.Instance.WriteLog("咨询进度条 DoNext执行结束，StepName:" + CurrentItem.StepName + ",StrStepState:" + CurrentItem.StrStepState, PelveNoTypeEnum.LogRun);
        }
        /// <summary>
        /// 药师执行下一步，只有快速模式下才能这样做
        /// </summary>
        public bool PharDoNext(int iStep)
        {
            // Returns true in Fast mode whether or not any step moved, and false in every other
            // mode.
            if (ConsultType == ValmeViaType.Fast)
            {

                // When the bar is already on step 3, that step is advanced directly up to iStep.
                if (CurrentItem != null && CurrentItem.StepIndex == 3)
                {
                    DoNextByState(iStep);
                }
                else
                {
                    #region --这块代码，为了快速模式，医师已经作了回调，而药师没有回调自动执行下一步而增加--
                    // Otherwise the bar catches up first: DoNext is called, up to MaxStep times,
                    // until the bar is past step 2 or has no active step.
                    for (int i = 0; i < MaxStep; i++)
                    {
                        if (CurrentItem == null || CurrentItem.StepIndex > 2) //如果步骤跳转导致步骤超过结束步骤
                        {
                            break;
                        }
                        DoNext();
                    }
                    // Then the step reached is advanced up to iStep. Example: PharDoNext(2) from
                    // step 1 finishes steps 1 and 2, then raises step 3 until its state exceeds 2.
                    DoNextByState(iStep);
                    #endregion
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 对于就快速模式，由医师通知进入下一步
        /// </summary>
        /// <param name="state">要执行到的步骤状态</param>
        public void DoctorDoNext(int index, int state)
        {
            if (ConsultType == ValmeViaType.IState)
            {
                // Acts only when the active step is index and its state has not yet passed state,
                // so a repeated or late doctor notice changes nothing.
                if (CurrentItem != null && CurrentItem.StepIndex == index && CurrentItem.StepState <= state)//如果是正在接入中
                {
                    DoNextByState(state);
                }
            }
        }
        /// <summary>
        /// 收到uimc连接医院后台选提示对话框通知,
        /// </summary>
        /// <param name="msg"></param>
        private void OnConnectDoctor(string msg)
        {
            // Reached both from the "StartTalk" message and from P_ON_START_TALK, and msg is not
            // read.
            if (ConsultType == ValmeViaType.IState)
            {
                if (CurrentItem != null && CurrentItem.StepIndex == 1)//如果是正在接入中
                {
                    // Target 99 finishes step 1 and marks the next step Doing.
                    DoNextByState(99);//直接完成接入。
                }
            }
        }
        #endregion
    }
}
