// Stand-in for FirstFloor.ModernUI.Windows.Controls.CachedImage (modified ModernUI): an image whose Source is a URL,
// fetched with the client from HttpClientBuilder and kept on disk under AppCacheDirectory.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class CachedImage : Image
    {
        public new static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(string), typeof(CachedImage),
            new PropertyMetadata((o, e) => ((CachedImage)o).LoadAsync((string)e.NewValue)));

        static readonly Lazy<HttpClient> defaultClient = new Lazy<HttpClient>(() => new HttpClient());

        public static Func<HttpClient> HttpClientBuilder { get; set; }

        public static string AppCacheDirectory
        {
            get
            {
                var directory = Path.Combine(Environment.CurrentDirectory, "Cache", "Image");
                Directory.CreateDirectory(directory);
                return directory;
            }
        }

        public new string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        async void LoadAsync(string url)
        {
            base.Source = null;
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uri))
                return;
            string file;
            using (var sha1 = SHA1.Create())
                file = Path.Combine(AppCacheDirectory, BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", ""));
            byte[] data = null;
            try
            {
                if (File.Exists(file))
                {
                    data = File.ReadAllBytes(file);
                }
                else
                {
                    data = await (HttpClientBuilder?.Invoke() ?? defaultClient.Value).GetByteArrayAsync(uri);
                    File.WriteAllBytes(file, data);
                }
            }
            catch (Exception)
            {
                // Not fetched (data stays null: WPF's own loader tries below) or not stored (shown anyway).
            }
            if (url != Source)
                return;
            if (data != null)
            {
                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new MemoryStream(data);
                    image.EndInit();
                    base.Source = image;
                    return;
                }
                catch (Exception)
                {
                    File.Delete(file);
                }
            }
            // What was not fetched or does not decode goes to WPF's own loader, whose failure raises ImageFailed.
            base.Source = new BitmapImage(uri);
        }
    }
}
