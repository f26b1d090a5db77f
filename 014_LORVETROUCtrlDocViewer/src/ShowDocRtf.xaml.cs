/*
 * Displays an RTF file in a rich text box and treats the vertical scroll range as pages one
 * viewport high. ShowDoc loads the content and clears the cached sizes. Each ScrollChanged
 * refreshes the extent, viewport and offset, and raises the page-count, current-page and
 * end-reached events from them. The page-turn methods and touch handlers only move the scroll
 * offset, so page numbers are always recomputed in the scroll handler.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace LORVETRO.UCtrl.DocViewer
{
    /// <summary>
    /// ShowDocRtf.xaml 的交互逻辑
    /// </summary>
    public partial class ShowDocRtf : UserControl
    {
        /// <summary>
        /// Target offset for touch scrolling. It starts from the offset at touch-down and is
        /// stepped by 50 on each move, without reading back the actual offset.
        /// </summary>
        private Double tmp = 0;
        private bool IsPressed = false;
        private TouchPoint touchDownPoint;
        private TouchPoint touchPoint;
        /// <summary>
        /// Starts at 1 because a fresh document sits on the first page.
        /// </summary>
        private int _curPageCount = 1;
        public ShowDocRtf()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A name that is not an existing file is retried relative to the application base
        /// directory. If neither exists, the method returns and the current content stays.
        /// </summary>
        public void ShowDoc(string sFileName)
        {
            tmp = 0;
            string sPath="";
            if (System.IO.File.Exists(sFileName))
            {
                sPath = sFileName;
            }
            else
            {
                string sPathStart = System.AppDomain.CurrentDomain.BaseDirectory;
                if (sPathStart.EndsWith("\\") || sPathStart.EndsWith("/"))
                {
                    sPath = sPathStart + sFileName;
                }
                else
                {
                    sPath = sPathStart + "\\" + sFileName;
                }

                if (! System.IO.File.Exists(sPath))
                {
                    return;
                }
            }
            try
            {
                string strText = "";
                strText = System.IO.File.ReadAllText(sPath);
                // The range spans the whole document, so loading into it replaces all existing
                // content.
                TextRange body = new TextRange(richTxtBox.Document.ContentStart, richTxtBox.Document.ContentEnd);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (StreamWriter sw = new StreamWriter(ms))
                    {
                        sw.Write(strText);
                        sw.Flush();
                        // Rewinds the stream after the write; otherwise Load would read from the
                        // end and get nothing.
                        ms.Seek(0, SeekOrigin.Begin);
                        body.Load(ms, DataFormats.Rtf);
                    }
                }
            }
            finally
            {
                // Clearing the sizes makes MaxPageCount 0 until the next scroll change. That
                // change then sees a different count and raises MaxPageChangeEvent.
                maxLen = 0; viewLen = 0;
            }
            this.richTxtBox.ScrollToHome();
        }

        public event Action VerticalScrollToEnd;
        public event Action<int> CurPageChangeEvent;
        public event Action<int> MaxPageChangeEvent;

        private double maxLen;
        private double viewLen;
        private double curOffset;

        //能翻的页数
        public int MaxPageCount
        {
            get
            {
                // Rounds up: an extent of 1000 with a viewport of 300 gives 3 full pages plus a
                // remainder, so 4. An extent of 900 gives exactly 3.
                if (maxLen == 0 || viewLen == 0)
                {
                    return 0;
                }
                else if (maxLen % viewLen == 0)
                {
                    return (int)(maxLen / viewLen);
                }
                else
                {
                    return (int)(maxLen / viewLen) + 1;
                }
            }
        }

        //当前页码
        public int CurPageCount
        {
            get { return _curPageCount; }
        }
        private void SetCurPageCount()
        {
            int iCount = 0;
            if (curOffset == 0 || viewLen == 0)
            {
                iCount = 1;
            }
            else
            {
                // Offset 650 with viewport 300 gives 2 + 1, so page 3. The event below fires only
                // when the page actually changes.
                iCount =(int)(curOffset / viewLen) + 1;
            }
            if (iCount != _curPageCount)
            {
                if (CurPageChangeEvent != null)
                    CurPageChangeEvent.Invoke(iCount);
            }
            _curPageCount = iCount;
        }

        private void OnVerticalScrollToEnd()
        {
            if (this.VerticalScrollToEnd != null)
            {
                this.VerticalScrollToEnd();
            }
        }

        private void richTxtBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Read before the fields are overwritten, so the old and new page counts can be
            // compared.
            int preMaxPageCount = MaxPageCount;
            ScrollViewer viwer = (ScrollViewer)e.OriginalSource;
            maxLen = viwer.ExtentHeight;
            viewLen = viwer.ViewportHeight;
            curOffset = viwer.VerticalOffset;

            if (preMaxPageCount != MaxPageCount)
            {
                if (MaxPageChangeEvent != null)
                    MaxPageChangeEvent.Invoke(MaxPageCount);
            }
            //翻到底了
            if ((int)viwer.ExtentHeight == (int)(viwer.VerticalOffset) + (int)viwer.ViewportHeight)
            {
                // Compares truncated values so fractional layout sizes still count as the end:
                // 1000.4 against 700.2 + 300.1 gives 1000 == 700 + 300. The last page and the end
                // event are raised on every scroll change that lands here.
                _curPageCount = MaxPageCount;
                if (CurPageChangeEvent != null)
                    CurPageChangeEvent.Invoke(_curPageCount);
                OnVerticalScrollToEnd();
            }
            else
            {
                SetCurPageCount();
            }
        }

        private void DocumentViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only end-of-scroll subscribers are dropped; the page events keep theirs.
            this.VerticalScrollToEnd = null;
        }

        private void richTxtBox_TouchDown(object sender, TouchEventArgs e)
        {
            IsPressed = true;
            tmp = this.richTxtBox.VerticalOffset;
            touchDownPoint = e.GetTouchPoint((RichTextBox)this.richTxtBox);
            touchPoint = e.GetTouchPoint((RichTextBox)this.richTxtBox);
        }

        private void richTxtBox_TouchMove(object sender, TouchEventArgs e)
        {
            if (IsPressed == true)
            {
                touchPoint = e.GetTouchPoint((RichTextBox)this.richTxtBox);
                // Compared with the touch-down point, not the previous move, so every move event
                // adds another 50-unit step for as long as the finger stays on that side.
                if (touchPoint.Bounds.Y - touchDownPoint.Bounds.Y < 0)
                {
                    if (this.richTxtBox.VerticalOffset != 0)
                    {
                        tmp -= 50;
                        this.richTxtBox.ScrollToVerticalOffset(tmp);
                    }
                }
                else
                if (touchPoint.Bounds.Y - touchDownPoint.Bounds.Y > 0)
                if (!IsVerticalScrollBarAtButtom)
                {
                    tmp += 50;
                    this.richTxtBox.ScrollToVerticalOffset(tmp);
                }
            }
        }

        private void richTxtBox_TouchUp(object sender, TouchEventArgs e)
        {
            IsPressed = false;
        }

        public void MoveLastPage()
        {
            if (this.CurPageCount < 2)
            {
                this.richTxtBox.ScrollToVerticalOffset(0);
            }
            else
            {
                // Page numbers start at 1, so page N starts at (N-1)*viewLen. The previous page
                // therefore starts at (N-2)*viewLen: from page 3 with viewport 300 this is 300.
                double off = (this.CurPageCount - 2) * this.viewLen;
                this.richTxtBox.ScrollToVerticalOffset(off);
            }
        }

        public void MoveNextPage()
        {
            // From page 3 with viewport 300 this is 900, the start of page 4.
            double off = (this.CurPageCount) * this.viewLen;
            this.richTxtBox.ScrollToVerticalOffset(off);
        }

        public bool IsVerticalScrollBarAtButtom
        {
            get
            {
                bool isButtom = false;
                Double wOffset = this.richTxtBox.VerticalOffset;
                Double wViewportHeight = this.richTxtBox.ViewportHeight;
                Double wExtentHeight = this.richTxtBox.ExtentHeight;
                // An offset of 0 counts as not at the bottom, even when the content fits entirely.
                if (wOffset != 0)
                {
                    // Exact equality with no truncation, unlike the check in the scroll handler.
                    if (wOffset + wViewportHeight == wExtentHeight)
                    {
                        isButtom = true;
                    }
                    else
                    {
                        isButtom = false;
                    }
                }
                else
                {
                    isButtom = false;
                }

                // A disabled or hidden scroll bar reports the bottom as reached, which stops
                // downward touch scrolling.
                if(this.richTxtBox.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Disabled ||
                    this.richTxtBox.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)
                {
                    isButtom = true;
                }

                return isButtom;
            }
        }
    }
}
