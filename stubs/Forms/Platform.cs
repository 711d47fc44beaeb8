// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android): Forms.Init
// gives the real Xamarin.Forms its platform services and registers the renderers that the
// [assembly: ExportRenderer] lines name through the real Registrar; renderers are plain Android
// view groups of the Android stand-in.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class AndroidSystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// The dictionary is empty, so the system styles that the real Android provider
            /// supplies are not available.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// The main thread is the caller's: work posted to it runs at once.
        /// </summary>
        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            /// <summary>
            /// The theme is always Light here, while the real platform follows the device setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            /// <summary>
            /// Each of these members throws NotSupportedException, where the real Android platform
            /// services compute hashes, named sizes and colors, run timers, fetch streams, open
            /// URIs and measure native views.
            /// </summary>
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class Platform
    {
        /// <summary>
        /// Creates the renderer registered for the element's type and hands it the element.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, global::Android.Content.Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            renderer.SetElement(element);
            return renderer;
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(global::Android.Content.Context context) : base(context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Makes the application current and puts its main page's renderer on the screen.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            SetContentView(Platform.CreateRendererWithContext(application.MainPage, this).View);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            Application.Current?.SendStart();
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    using System.Linq;
    using global::Android.Graphics.Drawables;
    using global::AndroidX.AppCompat.Widget;

    /// <summary>
    /// Holds the app's toolbar (its Resource.Id.toolbar); a page with a Master gets the drawer's
    /// menu icon on the toolbar's navigation button.
    /// </summary>
    public class MasterDetailPageRenderer : global::Android.Views.ViewGroup, IVisualElementRenderer
    {
        public MasterDetailPageRenderer() : base(Forms.Context) { }

        public VisualElement Element { get; private set; }
        public global::Android.Views.View View => this;

        /// <summary>
        /// Only the toolbar is built, and the Master and Detail pages get no renderer, while the
        /// real renderer lays out and shows both pages. The navigation icon is an empty Drawable.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            Element = element;
            var toolbar = new Toolbar(Context);
            toolbar.Id = (int)global::Android.Host.ResourceFields("Id").Single(f => f.Name == "toolbar").GetValue(null);
            if (((MasterDetailPage)element).Master != null)
            {
                toolbar.NavigationIcon = new Drawable();
            }
            AddView(toolbar);
        }
    }
}
