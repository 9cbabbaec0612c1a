/*
 * Builds a storyboard that shows a sequence of ad messages one after another in a single text
 * block. Each message gets a slot of singleDurationInSec plus 3 seconds. The control is visible
 * for the first singleDurationInSec seconds of a slot and hidden for the remaining 3. The
 * storyboard is returned unstarted, so the caller must begin it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Zensatec.Player.Controls
{
    /// <summary>
    /// AdText.xaml 的交互逻辑
    /// </summary>
    public partial class AdText : UserControl
    {
        public AdText()
        {
            InitializeComponent();

            // These attached text settings are applied to the control itself so that the text
            // block inside it inherits them.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Ideal);
            TextOptions.SetTextHintingMode(this, TextHintingMode.Fixed);
        }

        public Storyboard BuildAnimation(IEnumerable<string> adText, int singleDurationInSec)
        {
            var texts = adText.ToArray();
            // Shows the first message before the storyboard runs, and an empty string when no
            // messages are given.
            this.AdTextBlock.Text = texts.FirstOrDefault() ?? string.Empty;
            // With 2 messages and 5 seconds each, slots are 8 seconds long and the total is 16
            // seconds.
            Storyboard storyboard = new Storyboard()
            {
                Duration = TimeSpan.FromSeconds((singleDurationInSec + 3)*texts.Length)
            };

            ObjectAnimationUsingKeyFrames visibilityAnimation = new ObjectAnimationUsingKeyFrames()
            {
                Duration = TimeSpan.FromSeconds((singleDurationInSec + 3)*texts.Length)
            };

            StringAnimationUsingKeyFrames textAnimation = new StringAnimationUsingKeyFrames()
            {
                Duration = TimeSpan.FromSeconds((singleDurationInSec + 3)*texts.Length)
            };

            //Build in/out animation
            for (int i = 0; i < texts.Length; i++)
            {
                // For i = 1 with 5 seconds, the control shows at 8 seconds and hides at 13.
                DiscreteObjectKeyFrame showAnimation = new DiscreteObjectKeyFrame(Visibility.Visible,
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds((singleDurationInSec + 3)*i)));

                DiscreteObjectKeyFrame dismissAnimation = new DiscreteObjectKeyFrame(Visibility.Hidden,
                    KeyTime.FromTimeSpan(
                        TimeSpan.FromSeconds((singleDurationInSec + 3)*i + singleDurationInSec)));

                visibilityAnimation.KeyFrames.Add(showAnimation);
                visibilityAnimation.KeyFrames.Add(dismissAnimation);
            }

            Storyboard.SetTarget(visibilityAnimation, this);
            Storyboard.SetTargetProperty(visibilityAnimation, new PropertyPath(VisibilityProperty));
            storyboard.Children.Add(visibilityAnimation);

            //Build text animation
            for (int i = 0; i < texts.Length; i++)
            {
                // The text switches at the start of each slot, the same moment the control becomes
                // visible, so each message appears already set.
                DiscreteStringKeyFrame textKeyframe = new DiscreteStringKeyFrame(texts[i],
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds((singleDurationInSec + 3)*i)));
                textAnimation.KeyFrames.Add(textKeyframe);
            }

            Storyboard.SetTarget(textAnimation, this.AdTextBlock);
            Storyboard.SetTargetProperty(textAnimation, new PropertyPath(TextBlock.TextProperty));
            storyboard.Children.Add(textAnimation);

            return storyboard;
        }
    }
}
