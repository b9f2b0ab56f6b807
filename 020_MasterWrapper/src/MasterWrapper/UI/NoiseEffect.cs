/*
 * Pixel shader effect that combines the element it is applied to with a tiled noise image, using a
 * shader loaded from the application's resources. Input is sampler register 0, RandomInput is
 * sampler register 1, and Ratio is shader constant register 0 with a default of 0.5.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace MasterWrapper.UI;

public class NoiseEffect : ShaderEffect
{
    public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(NoiseEffect), 0);
    public static readonly DependencyProperty RandomInputProperty = RegisterPixelShaderSamplerProperty("RandomInput", typeof(NoiseEffect), 1);
    public static readonly DependencyProperty RatioProperty = DependencyProperty.Register("Ratio", typeof(double), typeof(NoiseEffect), new UIPropertyMetadata(0.5, PixelShaderConstantCallback(0)));

    public NoiseEffect()
    {
        PixelShader pixelShader = new()
        {
            UriSource = new Uri("pack://application:,,,/MasterWrapper;component/Resources/Noise.ps")
        };

        PixelShader = pixelShader;

        var uri = new Uri("pack://application:,,,/MasterWrapper;component/Resources/noise.png");
        var image = new System.Windows.Media.Imaging.BitmapImage();
        image.BeginInit();
        image.UriSource = uri;
        image.EndInit();

        // The noise image is tiled in absolute 800 by 600 tiles, so its scale stays the same
        // whatever the element's size.
        RandomInput = new ImageBrush(image)
        {
            TileMode = TileMode.Tile,
            Viewport = new Rect(0, 0, 800, 600),
            ViewportUnits = BrushMappingMode.Absolute
        };

        // The change callbacks fire only when a value changes, so the current values, including
        // Ratio's default, are pushed to the shader here.
        UpdateShaderValue(InputProperty);
        UpdateShaderValue(RandomInputProperty);
        UpdateShaderValue(RatioProperty);
    }

    public Brush Input
    {
        get => (Brush)GetValue(InputProperty);
        set => SetValue(InputProperty, value);
    }

    public Brush RandomInput
    {
        get => (Brush)GetValue(RandomInputProperty);
        set => SetValue(RandomInputProperty, value);
    }

    public double Ratio
    {
        get => (double)GetValue(RatioProperty);
        set => SetValue(RatioProperty, value);
    }
}
