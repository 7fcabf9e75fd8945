/*
 * Animates a WPF element's Width and Height together through one shared storyboard, and provides
 * double and GridLength timelines that interpolate linearly between From and To. Animator keeps a
 * single static storyboard with one width and one height GridAnimation, so starting a new resize
 * always stops the previous one first. Sizes given as NaN are turned into the element's measured
 * natural size before the animation starts. When the storyboard finishes, the end values are
 * written back as the element's own Width and Height. A static stack counts GridAnimations that
 * have started but not yet finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace GridAnimation
{
    public static class Animator
    {
        /// <summary>
        /// All state here is static, so every caller shares one storyboard, one target and one
        /// parent, and only one resize runs at a time.
        /// </summary>
        static Storyboard story = new Storyboard();
        static bool running = false;
        /// <summary>
        /// Set by stop so that story_Completed knows the run was interrupted and does not write its
        /// end size.
        /// </summary>
        static bool aborted = false;
        static GridAnimation AniW = new GridAnimation();
        static GridAnimation AniH = new GridAnimation();

        static FrameworkElement ftarget,fparent;
        /// <summary>
        /// Stopping and removing through the parent matches the controllable Begin in AniSize,
        /// which needs the same containing element.
        /// </summary>
        public static void stop()
        {
            aborted = true;
            story.Stop(fparent);
            story.Remove(fparent);
        }
        public static void AniSize(FrameworkElement aTarget, double aSWidth, double aSHeight,double aFWidth,double aFHeight,double aDuration, FrameworkElement aParent)
        {
            stop();
            // Only the run stopped above counts as aborted; this new run writes its end size.
            aborted = false;
            story.Children.Clear();
            story.Completed -= story_Completed;
            story.Completed += story_Completed;
            // FillBehavior.Stop drops the animated value when the timeline ends. story_Completed
            // then assigns To as a local value so the element keeps its final size.
            AniW.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            AniH.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            AniW.Completed -= AniW_Completed;
            AniW.Completed += AniW_Completed;
            AniH.Completed -= AniH_Completed;
            AniH.Completed += AniH_Completed;
            ftarget = aTarget;
            AniW.Init(aTarget);
            // NaN start or end sizes become the element's measured natural size here, so From and
            // To are always numbers.
            AniW.From = AniW.SolveWidth(aSWidth);
            AniW.To = AniW.SolveWidth(aFWidth);
            AniW.Duration = TimeSpan.FromMilliseconds(aDuration);
            AniH.Init(aTarget);
            AniH.From =AniW.SolveHeight(aSHeight);
            AniH.To = AniW.SolveHeight(aFHeight);
            AniH.Duration = TimeSpan.FromMilliseconds(aDuration);
            story.Children.Add(AniW);
            story.Children.Add(AniH);
            // Targets are found by name, so aTarget must carry a Name that resolves from aParent.
            Storyboard.SetTargetName(AniW, aTarget.Name);
            Storyboard.SetTargetProperty(AniW, new PropertyPath(FrameworkElement.WidthProperty));
            Storyboard.SetTargetName(AniH, aTarget.Name);
            Storyboard.SetTargetProperty(AniH, new PropertyPath(FrameworkElement.HeightProperty));
            // The storyboard is begun as controllable so that stop can later stop and remove it.
            story.Begin(aParent, true);
            fparent = aParent;
            running = true;
        }

        static void story_Completed(object sender, EventArgs e)
        {
            running = false;
            // For example, a contraction from 120 to 60 that finishes normally leaves Width set to
            // 60. If stop ran first, the flag is only cleared.
            if (!aborted)
            {
                ftarget.Width = AniW.To;
                ftarget.Height = AniH.To;
            }
            else
                aborted = false;
        }


            /// <summary>
            /// Starts from the element's current explicit Width and Height. A NaN there is measured
            /// in the same way as a NaN end size.
            /// </summary>
            public static void AniSize(FrameworkElement aTarget, double aWidth, double aHeight, double aDuration, FrameworkElement aParent)
        {
                AniSize(aTarget, aTarget.Width, aTarget.Height, aWidth, aHeight, aDuration, aParent);
        }
        static void AniW_Completed(object sender, EventArgs e)
        {
        }
        static void AniH_Completed(object sender, EventArgs e)
        {
        }
    }

    public class GridAnimation : AnimationTimeline
    {
        FrameworkElement fElement;//target reference
        /// <summary>
        /// An entry is pushed when a clock reports progress 0 and popped at progress 1, so
        /// Animating is true while any GridAnimation has started and not yet reached its end.
        /// </summary>
        static Stack<bool> aniStack = new Stack<bool>();//checking animations
        public static bool Animating() { return aniStack.Count != 0; }

        /// <summary>
        /// For NaN, the explicit height is cleared for one layout pass, the resulting ActualHeight
        /// is read and the old height is put back. For example, with Height 40 and content needing
        /// 62 it returns 62 and leaves Height at 40. Numbers, and any value passed before Init, are
        /// returned unchanged.
        /// </summary>
        public double SolveHeight(double aHeight)
        {/*calculates given height*/if (fElement == null) return aHeight; if(double.IsNaN(aHeight)){double aH = fElement.Height;fElement.Height = aHeight;fElement.UpdateLayout();double aRet = fElement.ActualHeight; fElement.Height = aH;return aRet;}return aHeight;}
        public double SolveWidth(double aWidth)
        {/*calculates given width*/if (fElement == null) return aWidth; if (double.IsNaN(aWidth)) { double aW = fElement.Width; fElement.Width = aWidth; fElement.UpdateLayout(); double aRet = fElement.ActualWidth; fElement.Width = aW; return aRet; } return aWidth; }

        public void Init(FrameworkElement aEle)
        {fElement = aEle;}

        //Parameters
        /*to and from values*/public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double), typeof(GridAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double), typeof(GridAnimation));
        public FrameworkElement TargetElement { get { return fElement; } set { fElement = value; } }

        /// <summary>
        /// This timeline can only animate double properties such as Width and Height.
        /// </summary>
        public override Type TargetPropertyType { get { return typeof(double); } }
        /// <summary>
        /// Freezable needs this factory to produce clones of the timeline when the storyboard is
        /// started.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore() { return new GridAnimation(); }

        /// <summary>
        /// When true, From and To run incoming values through SolveWidth, so a NaN is stored as a
        /// measured width. Animator leaves it false and resolves NaN itself.
        /// </summary>
        public bool WidthMode { get; set; }
        public double From
        {
            get { return (double)base.GetValue(FromProperty); }
            set { 
                if (WidthMode)
                    base.SetValue(FromProperty, SolveWidth(value)); else
                    base.SetValue(FromProperty, value); }
        }

        public double To
        {
            get { return (double)base.GetValue(ToProperty); }
            set { if (WidthMode)
            base.SetValue(ToProperty, SolveWidth(value));
                else base.SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Returns current value of animation
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {//Calculating Animation 
            //values
            double aFrom = (double)base.GetValue(FromProperty);
            // Both branches give the same straight line. For From 100 and To 40 at progress 0.25
            // the value is 0.75 × 60 + 40 = 85. For From 40 and To 100 it is 0.25 × 60 + 40 = 55.
            double aTo = (double)base.GetValue(ToProperty);
            // Progress 1 pops only when the stack is non-empty, so an end seen without a matching
            // start cannot underflow it.
            if (animationClock.CurrentProgress.Value == 1 && aniStack.Count > 0)
            { aniStack.Pop(); }
            if (animationClock.CurrentProgress.Value == 0)
            { aniStack.Push(true);}
            
            if (aFrom > aTo)
                return ((1.0 - animationClock.CurrentProgress.Value) * (aFrom - aTo) + aTo);
            else
                return (animationClock.CurrentProgress.Value * (aTo - aFrom) + aFrom);
        }
       
    }
    /// <summary>
    /// Interpolates only the numeric Value of From and To and always returns star units. From 1*
    /// and To 3* at progress 0.5 give 2*, and pixel inputs come out as star values.
    /// </summary>
    class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        public override Type TargetPropertyType { get { return typeof(GridLength); } }
        protected override System.Windows.Freezable CreateInstanceCore() { return new GridLengthAnimation(); }

        public GridLength From
        {
            get { return (GridLength)base.GetValue(FromProperty); }
            set { base.SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)base.GetValue(ToProperty); }
            set { base.SetValue(ToProperty, value); }
        }
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            double aFrom = ((GridLength)base.GetValue(FromProperty)).Value;
            double aTo = ((GridLength)base.GetValue(ToProperty)).Value;

            if (aFrom > aTo)
                return new GridLength((1.0 - animationClock.CurrentProgress.Value) * (aFrom - aTo) + aTo, GridUnitType.Star);
            else
                return new GridLength(animationClock.CurrentProgress.Value * (aTo - aFrom) + aFrom, GridUnitType.Star);
        }
    }
}
