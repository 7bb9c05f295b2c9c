/*
 * Maps view-model types to page types and drives Xamarin.Forms navigation through the INavigation
 * in XamarinFormsNav, which SetMainPage assigns and most other methods dereference, so it must be
 * set before navigating. Pages can be prebuilt by CreateInstanceForView into a cache that
 * SetMainPage, NavigateToView and GetPage reuse instead of constructing new ones. NavigateToView
 * snapshots the live stack into navstk; if the target page type is already on it, CanGoback trims
 * the pages in between and GoBack pops to it, otherwise a cached or new page is pushed. Stack
 * changes run on the main thread, and most exceptions are swallowed.
 */
using CalroLix.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using SharedClasses.ViewModel;
using System.ComponentModel;

namespace CalroLix.Interfaces
{
    public class XamarinFormsNavService : INavService
    {
        /// <summary>
        /// View-model type to page type; filled by RegisterViewMaping, where the first registration
        /// for a view-model wins.
        /// </summary>
        private readonly IDictionary<Type, Type> _map = new Dictionary<Type, Type>();
        /// <summary>
        /// Cache of prebuilt pages, at most one per page type.
        /// </summary>
        readonly List<Page> pages = new List<Page>();
        /// <summary>
        /// Scratch copy of the navigation stack, refilled by NavigateToView and read by CanGoback.
        /// </summary>
        readonly List<Page> navstk = new List<Page>();
        /// <summary>
        /// Shared by SetMainPage and NavigateToView, each overwriting it with the page it is about
        /// to show.
        /// </summary>
        private Page pg;
        public INavigation XamarinFormsNav { get; set; }
        public event PropertyChangedEventHandler CanGoBackChanged;

        public bool CanGoBack
        {
            // True only when a page exists beneath the top one to pop back to.
            get { return XamarinFormsNav.NavigationStack != null && XamarinFormsNav.NavigationStack.Count > 1; }
        }

        //Go back to the root page.
        public async Task GoToRootPageAsync<T>(bool animation = false)
        {
            await Device.InvokeOnMainThreadAsync(async () => await XamarinFormsNav?.PopToRootAsync(animation));
        }

        //Set the main page inside a new navigation page.
        public async Task SetMainPage<T>()
        {
            // An unregistered view-model type leaves the main page unchanged.
            if (!_map.TryGetValue(typeof(T), out Type viewType)) return; // return silently
            pg = pages.FirstOrDefault(p => p.GetType().Equals(viewType));
            if (pg != null)
            {
                // Detaches a cached page from any earlier parent so the new NavigationPage can
                // host it.
                pg.Parent = null;
            }
            await Device.InvokeOnMainThreadAsync(() =>
            {
                Application.Current.MainPage = new NavigationPage(pg == null ? (Page)Activator.CreateInstance(viewType) : pg);
                // Later navigation must target the stack of this new NavigationPage, not the
                // previous one.
                XamarinFormsNav = Application.Current.MainPage.Navigation;
            });
        }

        //Go back one page
        public async Task GoBack()
        {
            try
            {
                if (CanGoBack)
                {
                    // The bar colour is chosen from the page that will be on top after the pop
                    // (second from the end).
                    if (XamarinFormsNav.NavigationStack.Count >= 2 && XamarinFormsNav.NavigationStack[XamarinFormsNav.NavigationStack.Count - 2] is BasePageBlueTheme)
                    {
                        ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#0081c6");
                    }
                    if (XamarinFormsNav.NavigationStack.Count >= 2 && XamarinFormsNav.NavigationStack[XamarinFormsNav.NavigationStack.Count - 2] is BasePageWhiteTheme)
                    {
                        ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#FFFFFF");
                    }

                    await Device.InvokeOnMainThreadAsync(async () => await XamarinFormsNav.PopAsync(true).ConfigureAwait(false)).ConfigureAwait(false);
                    // Raised after the pop so listeners re-read CanGoBack against the shortened
                    // stack.
                    OnCanGoBackChanged();
                }
            }
            catch (Exception)
            {
            }
        }

        //Take you to new page
        public async Task NavigateTo<TVM>() where TVM : BaseViewModel
        {
            await NavigateToView(typeof(TVM)).ConfigureAwait(false);
        }

        public async Task NavigateTo<TVM, TParameter>(TParameter parameter) where TVM : BaseViewModel
        {
            await NavigateToView(typeof(TVM)).ConfigureAwait(false);
        }

        //For modal popup
        public async Task ModelPushAsync<Pg, Prm>(Prm parameter, bool animation = false)
        {
            try
            {
                // A type that is not a Page yields null here, and the push then throws into the
                // empty catch.
                Page pg = Activator.CreateInstance<Pg>() as Page;
                await Device.InvokeOnMainThreadAsync(async () => await XamarinFormsNav.PushModalAsync(pg, animation).ConfigureAwait(false)).ConfigureAwait(false);
                // The view model is initialised only after the page is shown, and only when a
                // parameter is given.
                if (parameter != null)
                    await ((pg?.BindingContext as BaseViewModel)?.InitAsync(parameter)).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }

        public async Task ModelPopAsync(bool animation = false)
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(async () => await XamarinFormsNav.PopModalAsync(animation).ConfigureAwait(false)).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

        }

        public void RemoveLastView()
        {
            //Return if only one View
            if (XamarinFormsNav.NavigationStack.Count < 2) return;
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Page view = XamarinFormsNav.NavigationStack[XamarinFormsNav.NavigationStack.Count - 2];
                    XamarinFormsNav.RemovePage(view);
                });
            }
            catch (Exception)
            {
            }
        }

        public void ClearBackStack()
        {
            if (XamarinFormsNav == null)
                return;
            //Return if only one View
            if (XamarinFormsNav.NavigationStack.Count < 2) return;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Walks downward from the page beneath the top to the root, so every page except
                // the visible one is removed and the indexes still to visit stay valid.
                for (var i = XamarinFormsNav.NavigationStack.Count - 2; i >= 0; i--)
                {
                    XamarinFormsNav.RemovePage(XamarinFormsNav.NavigationStack[i]);
                }
            });
        }

        public void NavigateToUri(Uri uri)
        {
            if (uri == null) return;
            // Opens the URI with the system handler; the returned task is not awaited.
            Launcher.OpenAsync(uri);
        }

        private async Task NavigateToView(Type viewModelType)
        {
            if (!_map.TryGetValue(viewModelType, out Type viewType)) return; // return silently

            navstk.Clear();
            navstk.AddRange(((NavigationPage)Application.Current.MainPage).Navigation.NavigationStack);
            // Index of the first page of the target type from the bottom, or -1 when it is not on
            // the stack.
            int stkindex = navstk.FindIndex(p => p.GetType().Equals(viewType));
            // Already showing the target page, so nothing changes.
            if (XamarinFormsNav.NavigationStack.Count == stkindex + 1) return;

            //CanGoBack
            if (CanGoback(viewType))
            {
                await GoBack().ConfigureAwait(false);
            }
            else
            {
                try
                {
                    // A cached instance is preferred; otherwise the page is built with its
                    // parameterless constructor.
                    pg = pages.FirstOrDefault(p => p.GetType().Equals(viewType));
                    if (pg == null)
                    {
                        pg = Activator.CreateInstance(viewType) as Page;
                    }

                    if (pg != null)
                    {
                        pg.Parent = null;
                        await Device.InvokeOnMainThreadAsync(async () => await XamarinFormsNav.PushAsync(pg, false).ConfigureAwait(false)).ConfigureAwait(false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private bool CanGoback(Type page)
        {
            try
            {
                int index = navstk.FindIndex(p => p.GetType().Equals(page));
                if (index < 0) return false;
                // Removes every page between the target and the top, leaving the top for GoBack to
                // pop. Example: stack [A,B,C,D] with target B (index 1): i=3 removes C, the loop
                // ends at i=2, leaving [A,B,D], and popping D lands on B.
                for (int i = navstk.Count - 1; i > (index + 1); i--)
                {
                    ((NavigationPage)Application.Current.MainPage).Navigation.RemovePage(navstk[i - 1]);
                }
                // True means the stack is now ready for a single GoBack to reach the target.
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return false;
        }

        //Register ViewModel and View Name
        public void RegisterViewMaping<T>(Type viewModel, Type view)
        {
            // Duplicate registrations are ignored, so a mapping cannot be replaced.
            if (!_map.TryGetValue(viewModel, out _))
                _map.Add(viewModel, view);
        }

        //Launch new instance for View and add to pages list
        public async Task CreateInstanceForView(List<Type> ts)
        {
            try
            {
                if (ts != null && ts.Any())
                    ts.ForEach(o =>
                    {
                        // Types already cached are skipped, so repeated calls do not create second
                        // instances.
                        if (!pages.Any(t => t.GetType().Equals(o)))
                        {
                            // A constructor exception stops ForEach, so types after the failing
                            // one are not cached.
                            Page pg = Activator.CreateInstance(o) as Page;
                            pages.Add(pg);
                        }
                    });
            }
            catch (Exception)
            {
            }
        }

        //Clear Page
        public async Task ClearInstanceForView()
        {
            // Only the cache is emptied; pages already on the navigation stack stay there.
            if (pages != null) pages.Clear();
        }
        private void OnCanGoBackChanged() => CanGoBackChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanGoBack)));

        public async Task<bool> AlertAsync(string message, string title = null, string ok = "OK", string no = "CANCEL")
        {
            // Returns true when the ok button is tapped and false for the cancel button.
            return await Application.Current.MainPage.DisplayAlert(title, message, ok, no).ConfigureAwait(false);
        }

        public async Task AlertDialogAsync(string message, string title = null, string yes = "OK")
        {
            await Application.Current.MainPage.DisplayAlert(title, message, yes).ConfigureAwait(false);
        }

        public Page GetPage(Type viewType)
        {
            return pages.FirstOrDefault(p => p.GetType().Equals(viewType));
        }

    }
}
