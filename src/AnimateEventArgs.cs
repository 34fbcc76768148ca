using System;
namespace LiveUpdate
{
	/// <summary>
	/// Carries the direction of a finished animation to AnimateEnd handlers.
	/// </summary>
	public class AnimateEventArgs : EventArgs
	{
		bool show;
		/// <summary>
		/// 构造方法
		/// </summary>
		/// <param name="show">动画作用结果，True表示动画完成显示最终窗体，False表示动画完成窗体被关闭</param>
		public AnimateEventArgs(bool show)
		{
			// True if the form ended shown, false if it ended closed.
			this.show = show;
		}
		/// <summary>
		/// 动画完成显示最终窗体
		/// </summary>
		public bool Show
		{
			get 
			{
				return show; 
			}
		}
	}
}
