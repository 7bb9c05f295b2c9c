/*
 * Landscape print-preview view that lays out two side-by-side scroll areas and draws a label
 * bitmap on a canvas through one reused renderer. The scroll areas take the shorter screen side as
 * height and half the longer side as width. ClearData detaches the renderer, the picker bindings
 * and the page context, and ResetBindings re-attaches the pickers to whatever context the page
 * gets next. On Android the main stack shrinks while the label-count field has focus.
 */
using CalroLix.Renderers;
using SharedClasses.ViewModel;
using SkiaSharp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintPreviewPageLand : ContentView
    {
        /// <summary>
        /// Read from BindingContext in the constructor and read again on the first image update if
        /// it was null then.
        /// </summary>
        PrintPreviewViewModel vm;
        PPRenderer pRenderer;

        /// <summary>
        /// Using min and max makes the sizing independent of how the screen reports orientation:
        /// for 1920x1080, scrolls become 958 wide and 1078 tall.
        /// </summary>
        int min = Math.Min(App.ScreenHeight, App.ScreenWidth);
        int max = Math.Max(App.ScreenHeight, App.ScreenWidth);

        public PrintPreviewPageLand()
        {
            InitializeComponent();

            vm = BindingContext as PrintPreviewViewModel;

            mainScroll.HeightRequest = (min - 2);
            imgScroll.HeightRequest = (min - 2);
            mainScroll.WidthRequest = (max/2) - 2;
            imgScroll.WidthRequest = (max/2) - 2;

            mainStkLayout.HeightRequest = (min - 3);
        }

        public void ClearData()
        {
            PrintPreviewCanvas.Renderer = null;

            //Removing the binding from the pickers removes a memory issue with them
            Template.RemoveBinding(Picker.SelectedItemProperty);
            Printer.RemoveBinding(Picker.SelectedItemProperty);
            Template.BindingContext = null;
            Printer.BindingContext = null;

            BindingContext = null;
        }
        public void ResetBindings()
        {
            // The pickers' own null contexts are cleared so they inherit the page's again.
            Template.ClearValue(BindingContextProperty);
            Printer.ClearValue(BindingContextProperty);
            Template.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedLabelTemplate", mode: BindingMode.Default));
            Printer.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedPrinterSetup", mode: BindingMode.Default));
        }

        public void UpdateLabelImage(Object obj, SKBitmap e)
        {
            if (vm is null)
            {
                vm = BindingContext as PrintPreviewViewModel;
            }

            // Caps the grid height at 600 and stores it in the view model: a 800 high bitmap gives
            // 600, a 450 high one gives 450.
            ImageGrid.HeightRequest = vm.ImgHeight = (e.Height > 600 ? 600 : e.Height);
            // The renderer is built once and kept in the field, so after ClearData the next update
            // reattaches the same instance.
            PrintPreviewCanvas.Renderer = pRenderer ?? (pRenderer = new PPRenderer(e, false));
            //PrintPreview was creating sometimes out of memory exceptions on iOS
            //Having it stay persistent on the page has reduced that issue.

            ((PPRenderer)PrintPreviewCanvas.Renderer).ChangeLabel(e).ConfigureAwait(false);
        }

        void LblCnt_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if(DeviceInfo.Platform == DevicePlatform.Android)
            {
                mainStkLayout.HeightRequest = 250;
            }
        }

        void LblCnt_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Restores the constructor's min-3.
                mainStkLayout.HeightRequest = (min - 3);
            }
        }
    }
}
