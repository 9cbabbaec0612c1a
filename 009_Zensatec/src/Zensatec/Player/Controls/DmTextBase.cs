/*
 * Base for a text overlay control that wraps an OutlinedTextBlock and maps its public properties
 * onto it. The text is clipped and flattened to one line, colour and boldness set the fill and
 * weight, and the chosen CommentEffect picks a stroke, a shadow or glow, and a bitmap cache.
 * Shared effects and a shared brush cache are built once in the static constructor and reused by
 * every instance. Changing FontColor re-applies TextEffect so the shadow or glow follows the new
 * colour, and mouse leave does the same to undo the highlight that mouse enter applies.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Zensatec.Configuration;

// ReSharper disable once CheckNamespace

namespace Zensatec.Player.Controls
{
    public abstract class DmTextBase : UserControl
    {
        /// <summary>
        /// The colour defaults to white before the text block is built because GetBrush reads it
        /// for the first fill; the control also takes no focus and no hit tests.
        /// </summary>
        public DmTextBase()
        {
            m_fontColor = Colors.White;

            TextOptions.SetTextRenderingMode(this, TextRenderingMode.ClearType);
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Ideal);
            TextOptions.SetTextHintingMode(this, TextHintingMode.Fixed);
            RenderOptions.SetClearTypeHint(this, ClearTypeHint.Auto);
            RenderOptions.SetCachingHint(this, CachingHint.Cache);
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            Focusable = false;
            IsHitTestVisible = false;

            m_textBlock = new OutlinedTextBlock();
            m_textBlock.Font = "FONT_NAME_PLACEHOLDER";
            m_textBlock.FontSize = 25;
            m_textBlock.Stroke = null;
            m_textBlock.StrokeThickness = 0;
            m_textBlock.Fill = GetBrush(m_fontColor);

            MouseEnter += HandleMouseEnter;
            MouseLeave += HandleMouseLeave;
        }

        public string ContentText
        {
            get => m_textBlock.Text;
            // Truncation happens before line breaks are replaced, so CR and LF count toward the 50
            // characters, and "a\r\nb" becomes "a  b" with two spaces. The value must be non-null,
            // since its Length is read first.
            set
            {
                if (value.Length > 50)
                    value = value.Substring(0, 50);

                m_textBlock.Text = value.Replace('\r', ' ').Replace('\n', ' ');
            }
        }

        public Color FontColor
        {
            get => m_fontColor;
            set
            {
                // An unchanged colour returns early and leaves the current effect untouched.
                if (m_fontColor == value)
                {
                    return;
                }

                m_fontColor = value;
                m_textBlock.Fill = GetBrush(m_fontColor);
                // Assigning TextEffect to itself reruns its setter, which picks the white or black
                // shadow or glow from IsDarkColor of the new colour.
                TextEffect = TextEffect;
            }
        }

        public CommentEffect TextEffect
        {
            get => m_textEffect;
            // Each recognised effect sets the stroke, the effect and a new BitmapCache, and any
            // other value clears all three. The shadow and ink branches set no stroke, so they
            // leave StrokePosition as it was.
            set
            {
                m_textEffect = value;
                if (m_textEffect == CommentEffect.ShadowEffect)
                {
                    m_textBlock.StrokeThickness = 0;
                    m_textBlock.Stroke = null;
                    // Dark text gets the white shadow and light text the black one, so the edge
                    // contrasts with the fill.
                    m_textBlock.Effect = IsDarkColor(FontColor) ? s_whiteShadow : s_blackShadow;
                    CacheMode = new BitmapCache
                    {
                        EnableClearType = true,
                        SnapsToDevicePixels = false
                    };
                }
                else if (m_textEffect == CommentEffect.InkEffect)
                {
                    m_textBlock.StrokeThickness = 0;
                    m_textBlock.Stroke = null;
                    m_textBlock.Effect = IsDarkColor(FontColor) ? s_whiteGlow : s_blackGlow;
                    CacheMode = new BitmapCache
                    {
                        EnableClearType = true,
                        SnapsToDevicePixels = false
                    };
                }
                else if (m_textEffect == CommentEffect.OutlineEffect)
                {
                    m_textBlock.StrokeThickness = 1;
                    m_textBlock.Stroke = GetBrush(Colors.Black);
                    m_textBlock.Effect = null;
                    m_textBlock.StrokePosition = StrokePosition.Outside;
                    CacheMode = new BitmapCache
                    {
                        EnableClearType = true,
                        SnapsToDevicePixels = false
                    };
                }
                else if (m_textEffect == CommentEffect.OutlineAndInkEffect)
                {
                    // OutlineAndInkEffect is the only mode that combines a stroke with a glow.
                    m_textBlock.StrokeThickness = 1;
                    m_textBlock.Stroke = GetBrush(Colors.Black);
                    m_textBlock.Effect = IsDarkColor(FontColor) ? s_whiteGlow : s_blackGlow;
                    m_textBlock.StrokePosition = StrokePosition.Outside;
                    CacheMode = new BitmapCache
                    {
                        EnableClearType = true,
                        SnapsToDevicePixels = false
                    };
                }
                else if (m_textEffect == CommentEffect.InlineEffect)
                {
                    m_textBlock.StrokeThickness = 1;
                    m_textBlock.Stroke = GetBrush(Colors.Black);
                    m_textBlock.Effect = null;
                    m_textBlock.StrokePosition = StrokePosition.Inside;
                    CacheMode = new BitmapCache
                    {
                        EnableClearType = true,
                        SnapsToDevicePixels = false
                    };
                }
                else
                {
                    m_textBlock.StrokeThickness = 0;
                    m_textBlock.Stroke = null;
                    m_textBlock.Effect = null;
                    CacheMode = null;
                }

                // Freezing makes the new cache unmodifiable; the null-conditional skips the plain
                // case, where CacheMode was cleared.
                CacheMode?.Freeze();
            }
        }

        public bool BoldText
        {
            get => m_boldText;
            set
            {
                m_boldText = value;
                m_textBlock.FontWeight = m_boldText ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        /// <summary>
        /// Measures the colour's distance from black in RGB space and ignores alpha. Mid grey
        /// (80,80,80) gives about 138.6 and counts as dark, while pure red (255,0,0) gives 255 and
        /// does not.
        /// </summary>
        private bool IsDarkColor(Color color)
        {
            return Math.Sqrt(Math.Pow(color.R, 2)
            + Math.Pow(color.G, 2)
            + Math.Pow(color.B, 2)) < 147D;
        }

        public double FontSize
        {
            // The getter returns the laid-out height rather than the stored size, so it reads 0
            // before layout and can differ from the value that was set.
            get => ActualHeight;
            set
            {
                Height = value;
                m_textBlock.FontSize = value;
            }
        }

        private SolidColorBrush GetBrush(Color color)
        {
            // Brushes are shared across all instances, one per colour. If another thread adds the
            // same colour between the lookup and TryAdd, this call returns its own new brush while
            // the cache keeps the other one.
            if (s_brushCache.TryGetValue(color, out var brush))
            {
                return brush;
            }
            else
            {
                s_brushCache.TryAdd(color, brush = new SolidColorBrush(color));
                return brush;
            }
        }

        /// <summary>
        /// Runs once, before the type is first used. Reading the highlight colour needs
        /// Application.Current and the resource, and FindResource throws if the key is absent.
        /// </summary>
        static DmTextBase()
        {
            // The shadows sit 1 unit off with no blur, while the glows below are centred with a
            // blur of 5.
            s_blackShadow = new DropShadowEffect()
            {
                Color = Colors.Black,
                ShadowDepth = 1,
                BlurRadius = 0,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality
            };
            s_whiteShadow = new DropShadowEffect()
            {
                Color = Colors.White,
                ShadowDepth = 1,
                BlurRadius = 0,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality
            };
            s_blackGlow = new DropShadowEffect()
            {
                Color = Colors.Black,
                ShadowDepth = 0,
                BlurRadius = 5,
                Opacity = 1,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality
            };
            s_whiteGlow = new DropShadowEffect()
            {
                Color = Colors.White,
                ShadowDepth = 0,
                BlurRadius = 5,
                Opacity = 1,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality
            };

            s_highlightGlow = new DropShadowEffect()
            {
                Color = (Color)Application.Current.FindResource("HIGHLIGHT_COLOR_KEY_PLACEHOLDER"),
                ShadowDepth = 0,
                BlurRadius = 10,
                Opacity = 0,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality
            };
            // Keyed by Color value, shared by every instance and filled lazily by GetBrush.
            s_brushCache = new ConcurrentDictionary<Color, SolidColorBrush>();
        }

        private static readonly DropShadowEffect s_blackShadow;

        private static readonly DropShadowEffect s_whiteShadow;

        private static readonly DropShadowEffect s_blackGlow;

        private static readonly DropShadowEffect s_whiteGlow;

        private static readonly DropShadowEffect s_highlightGlow;

        /// <summary>
        /// Every property writes through to this block; it is protected so that derived controls
        /// can reach it.
        /// </summary>
        protected readonly OutlinedTextBlock m_textBlock;

        private Color m_fontColor;

        private CommentEffect m_textEffect;

        private bool m_boldText;

        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            // With the Anime4K option on, hover highlighting is skipped entirely, both here and on
            // leave.
            if (GlobalConfig.Video.Config.EnableAnime4K)
            {
                return;
            }

            // Highlighting is skipped when the captured element is the same one that lies directly
            // under the pointer.
            if (Mouse.Captured == Mouse.DirectlyOver)
            {
                return;
            }

            // Only the stroke and effect are replaced, so StrokeThickness keeps its value. Mouse
            // leave restores everything by rerunning the TextEffect setter.
            m_textBlock.Stroke = null;
            m_textBlock.Effect = s_highlightGlow;
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            if (GlobalConfig.Video.Config.EnableAnime4K)
            {
                return;
            }

            // Rerunning the setter rebuilds the stroke, effect and cache for the current effect,
            // which replaces the highlight glow.
            TextEffect = TextEffect;
        }
        private static readonly ConcurrentDictionary<Color, SolidColorBrush> s_brushCache;
    }
}
