using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Zensatec.Player.Effects
{
    /// <summary>
    /// A pixel shader over the element's own image, loaded from the compiled shader
    /// Effects/{name}.ps among this assembly's resources.
    /// </summary>
    public abstract class ShaderFileEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(ShaderFileEffect), 0);

        protected ShaderFileEffect(string name)
        {
            PixelShader = new PixelShader
            {
                UriSource = new Uri("pack://application:,,,/Zensatec;component/Effects/" + name + ".ps")
            };
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get => (Brush)GetValue(InputProperty);
            set => SetValue(InputProperty, value);
        }
    }

    /// <summary>
    /// One stage of the Anime4K upscaling chain, named by its shader ("Anime4K_Stage1" …).
    /// </summary>
    public class Anime4KEffect : ShaderFileEffect
    {
        public Anime4KEffect(string stage) : base(stage)
        {
        }
    }

    /// <summary>
    /// Deepens the colours of the player picture.
    /// </summary>
    public class DeeperColorEffect : ShaderFileEffect
    {
        public DeeperColorEffect() : base("DeeperColor")
        {
        }
    }
}
