/*
 * Contract for view-model-first navigation: callers name a BaseViewModel subtype, optionally with
 * a typed parameter, rather than a page. It also covers back-stack edits, switching the main or
 * root page, modal push and pop, confirm and OK alerts, and creating or clearing page instances
 * for a list of view types. CanGoBackChanged reports changes to CanGoBack.
 */
using SharedClasses.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalroLix.Interfaces
{
    public interface INavService
    {
        bool CanGoBack { get; }

        Task GoBack();

        Task NavigateTo<TVM>() where TVM : BaseViewModel;

        Task NavigateTo<TVM, TParameter>(TParameter parameter) where TVM : BaseViewModel;

        void RemoveLastView();

        void ClearBackStack();

        void NavigateToUri(Uri uri);
        Task SetMainPage<T>();
        Task GoToRootPageAsync<T>(bool animation = false);
        event PropertyChangedEventHandler CanGoBackChanged;
        Task<bool> AlertAsync(string message, string title = null, string ok = "OK", string no = "CANCEL");
        Task AlertDialogAsync(string message, string title = null, string yes = "OK");
        Task ModelPushAsync<Pg, Prm>(Prm parameter, bool animation = false);
        Task ModelPopAsync(bool animation = false);
        Task CreateInstanceForView(List<Type> ts);
        Task ClearInstanceForView();
        Page GetPage(Type viewType);
    }
}
