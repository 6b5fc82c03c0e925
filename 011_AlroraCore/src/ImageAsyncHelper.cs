using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Alrora.Core
{
    /// <summary>
    /// Class used to get a logoUri into a wpf image control and assign it asynchronously.
    /// 
    /// To use it in the xaml you don't need to add any other information in it than:
    /// 
    /// <Image core:ImageAsyncHelper.SourceUri="{Binding LogoUri}" />
    /// </summary>
    public class ImageAsyncHelper : DependencyObject
    {
        /// <summary>
        /// Every change of SourceUri rebinds Image.Source to a fresh helper's VerifiedUri. IsAsync
        /// moves the DNS lookup off the UI thread, so an unreachable host leaves the image empty
        /// and does not block.
        /// </summary>
        public static readonly DependencyProperty SourceUriProperty =
            DependencyProperty.RegisterAttached("SourceUri", typeof(Uri), typeof(ImageAsyncHelper),
        new PropertyMetadata((obj, e) =>
        {
            // Set the binding
            ((Image)obj).SetBinding(Image.SourceProperty, new Binding("VerifiedUri")
            {
                Source = new ImageAsyncHelper() { logoUri = (Uri)e.NewValue },
                IsAsync = true
            });
        }));

        private Uri logoUri;

        public static Uri GetSourceUri(DependencyObject obj)
        {
            return (Uri)obj.GetValue(SourceUriProperty);
        }

        public static void SetSourceUri(DependencyObject obj, Uri value)
        {
            obj.SetValue(SourceUriProperty, value);
        }

        /// <summary>
        /// Contains the Url of the Xaml Image control if its host resolves, otherwise null.
        /// </summary>
        public Uri VerifiedUri
        {
            // A failed lookup, a null logoUri or any other exception gives null, which leaves the
            // image without a source.
            get
            {
                try
                {
                    // Check to see if this is a working Url
                    Dns.GetHostEntry(logoUri.DnsSafeHost);
                    return logoUri;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
