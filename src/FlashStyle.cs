/*
 * Lists thirteen window-animation styles (fading, plus extending, closing and reversing in several
 * directions) and declares the handler signature for animation events, which take a sender and an
 * AnimateEventArgs.
 */
using System.Windows.Forms;

namespace LiveUpdate
{
    /// <summary>
    /// Each value is numbered explicitly from 0 to 12, so stored integer values stay stable if
    /// entries are reordered.
    /// </summary>
    public enum FlashStyle
    {
        //淡入
        FadeIn = 0,   
        //淡出  
        FadeOut = 1,   

        //左―右拖曳打开
        ExtendLeftToRight = 2,    
         
        //右―左拖曳打开 
        ExtendRightToLeft = 3,    
  
        //上―下拖曳打开
        ExtendUpToDown = 4,    
         
        //下―上拖曳打开 
        ExtendDownToUp = 5,   

        //左―右右―左拖曳打开 
        ExtendLeftRight = 6,    

        //上-下下-上拖曳打开 
        ExtendUpDown = 7,   

        //中―间拖曳打开
        ExtendCenter = 8,   

        //左－右右－左拖曳关闭 
        CloseLeftRight = 9,   
       
        //上－下下－上拖曳关闭 
        ClotseUpDown = 10,    

        //左－右右－左拖曳 
        ReversalLeftRight = 11,   

        //上－下下－上拖曳 
        ReversalUpDown = 12,   
    }

    public delegate void AnimateEventHandle(object sender, AnimateEventArgs e);
}
