/*
 * Shows and closes a form with a folding animation, and keeps the form in front of an owner form.
 * Animate takes a snapshot of the form and its child controls, hides the children and starts a
 * timer. On each tick, AnimateProc moves four corner points, clips the window to that
 * quadrilateral with SetWindowRgn and repaints, and OnPaint draws the snapshot skewed onto those
 * corners. On the last tick the timer stops, a private window message handled in WndProc raises
 * AnimateEnd, and the form either closes or gets its children back. WndProc also centers the form
 * and plays AnimateWindow when the form is shown without the flip, and the flash, showWindow and
 * showOverturn flags carry state between Animate, the tick, painting and WndProc.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

using System.Drawing.Drawing2D;
using System.Threading;
using WUL.Forms;

namespace LiveUpdate
{
	public class LiIMateFormBase : LiAbnormityFormBase
	{
		/// <summary>
		/// Private message in the WM_USER range; AnimateProc sends or posts it to this form's own
		/// handle so that WndProc raises the end event.
		/// </summary>
		const int UM_AnimateEnd = 0x0401+5; //动画结束
		/// <summary>
		/// Holds each child control's Visible value from its first snapshot; ResumeControlState
		/// reads it back after a show animation.
		/// </summary>
		Dictionary<Control, bool> childControlState; //子窗体状态

		AnimateEventHandle animateEnd; //动画结束事件
		Bitmap effectImage;//特效图

		System.Windows.Forms.Timer animateTime; //动画用计时器

		bool flash; //是否在进行动画
		bool showWindow; //True窗体渐变显示，False窗体渐变关闭
		
		bool showOverturn = false; //是否显示翻转效果
		bool closingForm = false;

		/// <summary>
		/// 设置主窗体
		/// </summary>
		public Form OwnerForm
		{
			get { return owner; }
			// Unhooks the previous owner before hooking the new one, so the handlers are never
			// attached twice; assigning null only unhooks, which Dispose relies on.
			set
			{
				if (owner != null)
				{
					owner.GotFocus -= new EventHandler(owner_GotFocus);
					owner.Activated -= new EventHandler(owner_Activated);
				}
				owner = value;
				if (owner != null)
				{
					owner.GotFocus += new EventHandler(owner_GotFocus);
					owner.Activated += new EventHandler(owner_Activated); 
				}
			}
		}

		/// <summary>
		/// Corners of the quadrilateral the window is clipped to during an animation; InitPoint
		/// resets them to the full client rectangle.
		/// </summary>
		Point leftTop;
		Point rightTop;
		Point rightBottom;
		Point leftBottom;

		/// <summary>
		/// Built once in the constructor and passed to each SetWindowRgn call.
		/// </summary>
		HandleRef handleRef;
		Region rgn;

		int playTime;
		/// <summary>
		/// playCount is the number of timer ticks the animation lasts, and playIndex is the tick
		/// reached so far, counted from 1.
		/// </summary>
		int playCount;
		int playIndex;

		double angle; //正面偏角，弧度制
		double angleStep; //每次动画递增的偏角

		double hStep; //水平大小变化
		double vStep; //垂直大小变化

		/// <summary>
		/// Milliseconds between frames; Animate divides playTime by it to get the frame count.
		/// </summary>
		int Interval = 40; //动画重绘时间间隔
		Form owner;

		public LiIMateFormBase()
		{
			InitializeComponent();
			animateTime = new System.Windows.Forms.Timer();
			animateTime.Interval = 100;
			animateTime.Tick += new EventHandler(animateTime_Tick);
			animateTime.Enabled = false;
			flash = false;

			InitPoint();

			childControlState = new Dictionary<Control, bool>();
			// Reading Handle creates the window handle here, so the cached HandleRef is valid from
			// the start.
			handleRef = new HandleRef(null, this.Handle);
		}

		/// <summary>
		/// This form's bounds as recorded at its latest system command; used as the centering
		/// rectangle when the owner is minimized.
		/// </summary>
		Rectangle tempBounds;

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// WM_SHOWWINDOW; a nonzero WParam means the window is being shown, zero means it
				// is being hidden.
				case 0x18:
					if (!this.DesignMode)
					{
						if ((int)m.WParam != 0)
						{
							// During a flip-in the form stays transparent until an animation tick
							// sets Opacity back to 1, and AnimateWindow is skipped.
							if (showOverturn)
							{
								Opacity = 0;
							}
							else
							{
								IntPtr hwnd = IntPtr.Zero;
								if (OwnerForm != null)
								{
									hwnd = OwnerForm.Handle;
								}
								else
								{
									hwnd = Win32NativeMethods.GetActiveWindow();
								}

								Point center = new Point(0, 0);


								// With no window to center on, the working area is used; for
								// example a 1920x1040 area and a 400x300 form give (760, 370).
								if (hwnd == IntPtr.Zero)
								{

									center.Offset(SystemInformation.WorkingArea.Width / 2, SystemInformation.WorkingArea.Height / 2);
									center.Offset(-this.Width / 2, -this.Height / 2);
								}
								else
								{
									Rectangle windowBounds = Rectangle.Empty;
									if (OwnerForm != null && OwnerForm.WindowState == FormWindowState.Minimized)
									{
										windowBounds = tempBounds;
									}
									if (windowBounds == Rectangle.Empty)
									{
										Win32NativeMethods.GetWindowRect(new HandleRef(null, hwnd), ref windowBounds);
									}
									// Top-left corner that puts the form's center on the window's
									// center; an owner at (100,100) sized 800x600 and a 400x300
									// form give (300, 250).
									center = new Point(windowBounds.X, windowBounds.Y);
									center.Offset(windowBounds.Width / 2, windowBounds.Height / 2);
									center.Offset(-this.Width / 2, -this.Height / 2);
								}
								OffsetPosition(ref center);
								this.Location = center;

								// AW_CENTER: the window expands outward from its center over 200
								// ms.
								WinApi.AnimateWindow(this.Handle, 200, 16);
							}

						}
						else
						{
							// AW_HIDE together with AW_CENTER: the window collapses toward its
							// center while it is hidden.
							WinApi.AnimateWindow(this.Handle, 200, 0x10010);
						}
					}
					break;
				// WM_ERASEBKGND; during a closing animation the message returns without reaching
				// base.WndProc, so the background is not erased between frames.
				case 0x0014:
					if (flash && !showWindow) return;
					break;
				// WM_SYSCOMMAND; the form's current bounds are recorded for every system command
				// before it is handled.
				case 0x112:
					tempBounds = this.Bounds;
					int handleID = m.WParam.ToInt32();
					switch (handleID)
					{
						case 0xF030: //最大
							break;
						case 0xF020: //最小
							tempBounds = this.Bounds;
							break;
						case 0xF120: //还原
							break;
					}
					break;
				// Handled synchronously when AnimateProc sends it before Close, and after the tick
				// returns when it is posted at the end of a show animation.
				case UM_AnimateEnd:
					OnAnimateEnd(new AnimateEventArgs(showWindow));
					break;
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// Clamps pt so the form fits the primary screen: X into 0 to screen width minus form
		/// width, and Y into 0 to screen height minus taskbar height minus form height, wherever
		/// the taskbar sits. For example, a 1080-high screen, a 40-high taskbar, a 300-high form
		/// and Y 900 give Y 740.
		/// </summary>
		private void OffsetPosition(ref Point pt)
		{
			if (pt.X < 0)
			{
				pt = new Point(0, pt.Y);
			}
			else
			{
				int w = this.Width;
				if (pt.X + w > Screen.PrimaryScreen.Bounds.Width)
				{
					pt = new Point(Screen.PrimaryScreen.Bounds.Width - w, pt.Y);
				}
			}

			if (pt.Y < 0)
			{
				pt = new Point(pt.X, 0);
			}
			else
			{
				int h = this.Height;
				Rectangle taskbarBounds = GetTaskBarBounds();
				if (pt.Y + h > Screen.PrimaryScreen.Bounds.Height - taskbarBounds.Height)
				{
					pt = new Point(pt.X, Screen.PrimaryScreen.Bounds.Height - h - taskbarBounds.Height);
				}
			}


		} 
		protected Rectangle GetTaskBarBounds()
		{
			// Shell_TrayWnd is the window class of the Windows taskbar; its screen rectangle is
			// converted from edges to a Rectangle.
			IntPtr hwnd = WinApi.FindWindow("Shell_TrayWnd", null);
			WinApi.RECT rt = new WinApi.RECT();
			WinApi.GetWindowRect(hwnd, ref rt);
			return new Rectangle(rt.Left, rt.Top, rt.Right - rt.Left, rt.Bottom - rt.Top);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The snapshot is drawn only while an animation runs; otherwise the form paints
			// normally.
			if (flash)
			{
				DrawAnimateForm(e.Graphics); 
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Taken right after the first show so that a later show animation can reuse it instead
			// of capturing again.
			effectImage = GetFormBackground();
		}

		#region 由Flasher调用

		/// <summary>
		/// 开始动画
		/// </summary>
		/// <param name="playTime">动画播放时间,0和1表示不播放动画直接显示/关闭窗体</param>
		/// <param name="style">动画样式</param>
		/// <param name="show">True窗体渐变显示，False窗体渐变关闭</param>
		public void Animate(int playTime, FlashStyle style)
		{
			// Without the show flag the animation is a closing one.
			Animate(playTime, style, false);
		}
		public void Animate(int playTime, FlashStyle style, bool show)
		{
			//初始化动画参数
			playIndex = 0;
			this.showWindow = show;
			this.showOverturn = show;
			this.playTime = playTime;
			angle = 0;
			angleStep = 0;
			InitPoint();

			// Example: playTime 400 gives count 10, and for a 378x325 client area hStep = 189/10 =
			// 18.9 and vStep = 54/10 = 5.4 px per frame, because the integer divisions happen
			// first. A playTime at or below Interval finishes in one tick.
			if (playTime > Interval)
			{
				double count = ((double)playTime) / Interval;
				hStep = this.ClientRectangle.Width / 2 / count;
				vStep = this.ClientRectangle.Height / 6 / count;
				playCount = (int)count;
				playIndex = 0;

				angleStep = Math.Atan2(this.ClientRectangle.Height / 6.0, this.ClientRectangle.Width);

				if (show)
				{
					angle = -angleStep;
				}

				angleStep /= count;

				// A show animation starts from the last fold frame: with the numbers above, all
				// four corners have X 189, so the form starts as a line at its center. Its left
				// edge is cut to run from Y 54 to 271, while rightTop.Y and rightBottom.Y keep the
				// full height from InitPoint.
				if (show)
				{
					leftTop.X = (int)(hStep * playCount);
					leftTop.Y = (int)(vStep * playCount);
					rightTop.X = this.ClientRectangle.Width - (int)(hStep * playCount);
					rightBottom.X = this.ClientRectangle.Width - (int)(hStep * playCount);
					leftBottom.X = (int)(hStep * playCount);
					leftBottom.Y = this.ClientRectangle.Height - (int)(vStep * playCount);

					showOverturn = true;
					Opacity = 0;
				}
			}
			else
			{
				//0和1次都直接关闭/显示消息盒子
				hStep = this.ClientRectangle.Width / 2;
				vStep = this.ClientRectangle.Height / 6;
				// With playCount 1 the first tick jumps straight to the final frame.
				playCount = 1;
			}

			// A closing animation always recaptures the form's current look; a show animation
			// recaptures only when no snapshot is kept.
			if (!showWindow || (showWindow && effectImage == null))
			{
				effectImage = GetFormBackground();

				System.Drawing.Imaging.BitmapData data = effectImage.LockBits(new System.Drawing.Rectangle(0, 0, effectImage.Width, effectImage.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				effectImage.UnlockBits(data);
			}
			// Children are hidden after the snapshot, so they appear in the image but not as live
			// controls; flash then lets OnPaint draw the image.
			HideChildControl();
			flash = true;
			// Runs AnimateProc on the UI thread every Interval ms; the same timer is reused for
			// later animations.
			animateTime.Interval = Interval;
			animateTime.Start();
		}

		protected virtual void OnAnimateEnd(AnimateEventArgs e)
		{
			if (animateEnd != null)
			{
				animateEnd(this, e);
			}
		}

		/// <summary>
		/// 事件流程：首先触发动画事件，通过DrawAnimateForm绘制当前窗体图像
		/// Timer到时后，通过InvalidateBkWindow对窗体的背景进行失效化，重绘背景，
		/// 重绘背景时再次触发动画事件，两个动画事件在协同工作中发生交错。
		/// </summary>
		/// <param name="g"></param>
		private void DrawAnimateForm(Graphics g)
		{
			if (effectImage != null)
			{
				angle += angleStep;
				// With three points, DrawImage maps the image's top-left, top-right and
				// bottom-left corners onto them, giving a parallelogram; the window region set in
				// AnimateProc cuts it down to the four-corner shape.
				g.DrawImage(effectImage, new Point[] { leftTop, rightTop, leftBottom });

				// On the paint after the first tick the children are hidden again.
				if (playIndex == 1)
				{
					HideChildControl();
				}
			}
		}
		private Bitmap DrawAnimateForm(Bitmap srcImage, Point ltpt, Point rtpt, Point rbpt, Point lbpt)
		{
			if (lbpt.X == ltpt.X && rbpt.X == rtpt.X)
			{
				int lLen = lbpt.Y - ltpt.Y;
				int rLen = rbpt.Y - rtpt.Y;
				int height = lLen > rLen ? lLen : rLen;
				int width = rtpt.X - ltpt.X;

				Bitmap nImg = new Bitmap(height, width);

				bool large = lLen > rLen;
				double offset = Math.Abs(lLen - rLen) / 2.0 / width;

				double wScale = (double)srcImage.Width / width;

				if (large)
				{
					for (int x = 0; x < width; x++)
					{
						int top = (int)(x * offset);
						double hScale = height / (height - top * 2.0);
						int offHeight = (height - top * 2);
						int count = offHeight - top;
						for (int y = 0; y < count; y++)
						{
							nImg.SetPixel(x, y + top, srcImage.GetPixel((int)(x * wScale), (int)(y * hScale)));
						}
					}
				}

				return nImg;
			}
			return null;
		}

		#endregion

		private void InitPoint()
		{
			leftTop = new Point(0, 0);
			rightTop = new Point(this.ClientRectangle.Width, 0);
			rightBottom = new Point(this.ClientRectangle.Width, this.ClientRectangle.Height);
			leftBottom = new Point(0, this.ClientRectangle.Height);

		}

		/// <summary>
		/// Restores the whole window by removing the clipping region of the folding frames.
		/// </summary>
		private void CalcBounds()
		{
			Win32NativeMethods.SetWindowRgn(handleRef, new HandleRef(null, IntPtr.Zero), true);
		}

		/// <summary>
		/// Advances one frame. When closing, frame i moves the full-height left edge right by
		/// hStep*i, and moves the right edge left by the same amount while shrinking it by vStep*i
		/// at top and bottom. With the numbers in Animate, frame 5 gives leftTop (94,0), rightTop
		/// (284,27), rightBottom (284,298) and leftBottom (94,325). Showing replays these frames
		/// backwards, with the short edge on the left, using playCount - i.
		/// </summary>
		private void AnimateProc(object obj)
		{
			playIndex++;

            bool show = showWindow;
            if (!show)
            {
                leftTop.X = (int)(hStep * playIndex);
                rightTop.X = this.ClientRectangle.Width - (int)(hStep * playIndex);
                rightTop.Y = (int)(vStep * playIndex);
                rightBottom.X = this.ClientRectangle.Width - (int)(hStep * playIndex);
                rightBottom.Y = this.ClientRectangle.Height - (int)(vStep * playIndex);
                leftBottom.X = (int)(hStep * playIndex);
            }
            else
            {

                leftTop.X = (int)(hStep * (playCount - playIndex));
                leftTop.Y = (int)(vStep * (playCount - playIndex));
                rightTop.X = this.ClientRectangle.Width - (int)(hStep * (playCount - playIndex));
                rightBottom.X = this.ClientRectangle.Width - (int)(hStep * (playCount - playIndex));
                leftBottom.X = (int)(hStep * (playCount - playIndex));
                leftBottom.Y = this.ClientRectangle.Height - (int)(vStep * (playCount - playIndex));

            }

            // On the last frame of a show animation the region is removed so the whole window is
            // visible again; every other frame clips the window to the current corners.
            show = showWindow && (playIndex == playCount);
            if (show)
            {
                CalcBounds();
            }
            else
            {
                show = IsHandleCreated;
                if (show)
                {
                    GraphicsPath path = CreateGraphicsPath(leftTop, rightTop, rightBottom, leftBottom);

                    if (path != null)
                    {
                        // The window keeps the region handle; the path, the region and the Graphics
                        // go after the call.
                        rgn = new Region(path);
                        using (Graphics g = CreateGraphics())
                        {
                            Win32NativeMethods.SetWindowRgn(handleRef, new HandleRef(null, rgn.GetHrgn(g)), true);
                        }
                        rgn.Dispose();
                        path.Dispose();
                    }
                }
            }
            if (playIndex >= playCount)
            {
                flash = false;
                // The timer is stopped, not disposed, so Animate can start it again.
                animateTime.Stop();
                //动画结束

                show = IsHandleCreated;
                if (show)
                {
                    show = showWindow;
                    if (!show)
                    {
                        //关闭窗体
                        Win32NativeMethods.SendMessage(new HandleRef(null, Handle), UM_AnimateEnd, 0, 0);
                        // The end message is sent rather than posted, so AnimateEnd runs while the
                        // form still exists, before Close.
                        Close();
                    }
                    else
                    {
                        //显示窗体动画结束事件
                        ResumeControlState();
                        // Posted, so AnimateEnd runs after this tick returns, with the children
                        // already visible again.
                        Win32NativeMethods.PostMessage(new HandleRef(null, Handle), UM_AnimateEnd, 0, 0);
                        this.Activate();
                    }
                }
            }

            // Ends the transparency set for a flip-in: the form becomes visible on the second
            // tick, after the first region is applied, or on the last tick if there are fewer than
            // two.
            if (playIndex == 2 || (playIndex == playCount))
            {
                if (showOverturn)
                {
                    Opacity = 1;
                    showOverturn = false;
                }
            }
            // Repaints through OnPaint with the new corners.
            Invalidate();
            InvalidateBkWindow();
        }

		/// <summary>
		/// 背景失效化，重绘背景
		/// </summary>
		private void InvalidateBkWindow()
		{
		}
		/// <summary>
		/// 创建图形路径
		/// </summary>
		/// <param name="leftTop"></param>
		/// <param name="rightTop"></param>
		/// <param name="rightBottom"></param>
		/// <param name="leftBottom"></param>
		/// <returns></returns>
		private GraphicsPath CreateGraphicsPath(Point leftTop, Point rightTop, Point rightBottom, Point leftBottom)
		{
			// Closed outline through the four corners in clockwise order; AnimateProc turns it
			// into the window region.
			GraphicsPath path = new GraphicsPath();
			path.AddLine(leftTop, rightTop);
			path.AddLine(rightTop, rightBottom);
			path.AddLine(rightBottom, leftBottom);
			path.AddLine(leftBottom, leftTop);
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// 保存窗体背景图片，（包含子控件图片）
		/// </summary>
		/// <returns></returns>
		private Bitmap GetFormBackground()
		{
			if (!IsHandleCreated) return null;
			// The bitmap is narrower and shorter than the form by half the width of
			// CloseButtonBounds; the copies below cover the full form and are clipped to the
			// bitmap.
			Bitmap bmp = new Bitmap(this.Width - CloseButtonBounds.Width / 2, this.Height - CloseButtonBounds.Width / 2);

			Graphics g = Graphics.FromImage(bmp);
			HandleRef hdc = new HandleRef(null, g.GetHdc());
			// 0xcc0020 is the SRCCOPY raster operation: copies the form's screen pixels, then each
			// child's on top at its own position.
			// Each source device context is released after its copy.
			using (Graphics src = this.CreateGraphics())
			{
				Win32NativeMethods.BitBlt(hdc, 0, 0, this.Width, this.Height, new HandleRef(null, src.GetHdc()), 0, 0, 0xcc0020);
				src.ReleaseHdc();
			}
			// Each child is copied over the form image at its own bounds.
			foreach (Control ctl in this.Controls)
			{
				ctl.Invalidate();
				using (Graphics src = ctl.CreateGraphics())
				{
					Win32NativeMethods.BitBlt(hdc, ctl.Bounds.X, ctl.Bounds.Y, ctl.Bounds.Width, ctl.Bounds.Height, new HandleRef(null, src.GetHdc()), 0, 0, 0xcc0020);
					src.ReleaseHdc();
				}
				//保存控件的Visible状态，以便重绘
				if (!childControlState.ContainsKey(ctl))
				{
					// Only the first recorded value is kept, so a capture taken while children are
					// hidden does not overwrite it with false.
					childControlState.Add(ctl, ctl.Visible);
				}
			}
			g.ReleaseHdc();
			g.Dispose();
			return bmp;
		}
		/// <summary>
		/// 隐藏子窗体
		/// </summary>
		private void HideChildControl()
		{
			if (this.Controls != null)
			{
				foreach (Control ctl in this.Controls)
				{
					ctl.Visible = false;
				}
			}
		}
		/// <summary>
		/// 保存控件的显示状态
		/// </summary>
		private void SaveChildControlState()
		{
			if (this.Controls != null)
			{
				foreach (Control ctl in this.Controls)
				{
					if (!childControlState.ContainsKey(ctl))
					{
						childControlState.Add(ctl, ctl.Visible);
					}
					ctl.Visible = false;
				}
			}
		}
		/// <summary>
		/// 恢复窗体状态
		/// </summary>
		private void ResumeControlState()
		{
			// Dropping the snapshot makes the next show animation capture a fresh one.
			effectImage = null;
			if (childControlState != null)
			{
				foreach (Control ctl in this.Controls)
				{
					// Every current child must have an entry from GetFormBackground, or the
					// indexer throws KeyNotFoundException.
					ctl.Visible = childControlState[ctl];
				}
			}
		}

		private void animateTime_Tick(object sender, System.EventArgs e)
		{
            AnimateProc(null);

        }

		/// <summary>
		/// 动画结束事件
		/// </summary>
		public event AnimateEventHandle AnimateEnd
		{
			add { animateEnd += value; }
			remove { animateEnd -= value; }
		}

		/// <summary>
		/// When the owner gains focus or is activated, this form is returned to the normal window
		/// state and brought in front of it.
		/// </summary>
		private void owner_GotFocus(object sender, EventArgs e)
		{
			if (WindowState != FormWindowState.Normal)
			{
				WindowState = FormWindowState.Normal; 
			}
			Activate();
			
		}

		private void owner_Activated(object sender, EventArgs e)
		{
			if (WindowState != FormWindowState.Normal)
			{
				WindowState = FormWindowState.Normal; 
			}
			this.Activate();
		}
        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The owner's handlers, the animation timer and the snapshot go with the form.
                OwnerForm = null;
                animateTime.Dispose();
                if (effectImage != null)
                {
                    effectImage.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IMateFormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(378, 325);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "IMateFormBase";
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
