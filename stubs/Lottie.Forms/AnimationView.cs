// Stand-in for the Lottie.Forms package: only the members this app calls; no animation is drawn.
// Play() only tracks IsPlaying; a non-looping "animation" counts as finished about one second later.
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// Unlike Lottie, which plays for the length of the loaded animation, a non-looping Play here
    /// always ends after a fixed second whatever Animation names, and the timer posts that end back
    /// to the calling thread's synchronization context.
    /// </summary>
    public class AnimationView : View
    {
        const int OneShotMilliseconds = 1000;

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), null,
                propertyChanged: (b, o, n) => ((AnimationView)b).PlayIfAutoPlay());

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false,
                propertyChanged: (b, o, n) => ((AnimationView)b).PlayIfAutoPlay());

        public static readonly BindableProperty LoopProperty =
            BindableProperty.Create(nameof(Loop), typeof(bool), typeof(AnimationView), false);

        static readonly BindablePropertyKey IsPlayingPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsPlaying), typeof(bool), typeof(AnimationView), false);

        public static readonly BindableProperty IsPlayingProperty = IsPlayingPropertyKey.BindableProperty;

        int _playCount;

        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool Loop
        {
            get => (bool)GetValue(LoopProperty);
            set => SetValue(LoopProperty, value);
        }

        public bool IsPlaying => (bool)GetValue(IsPlayingProperty);

        public void Play()
        {
            int play = ++_playCount;
            SetValue(IsPlayingPropertyKey, true);
            if (Loop)
                return;

            // End this play after the one-shot time unless a later Play() restarted it.
            var context = SynchronizationContext.Current;
            Task.Delay(OneShotMilliseconds).ContinueWith(_ =>
            {
                void Finish()
                {
                    if (play == _playCount && !Loop)
                        SetValue(IsPlayingPropertyKey, false);
                }
                if (context != null)
                    context.Post(__ => Finish(), null);
                else
                    Finish();
            }, TaskScheduler.Default);
        }

        void PlayIfAutoPlay()
        {
            if (AutoPlay && !string.IsNullOrEmpty(Animation))
                Play();
        }
    }
}
