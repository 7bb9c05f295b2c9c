/*
 * Shows a print preview of a food item's label, switching between portrait and landscape layouts
 * as the device rotates. The page and its landscape view bind to the shared view model instance.
 * On appearing, the page restores any bindings cleared by an earlier disappearance and starts the
 * view model's initialization from the navigation argument on a background task. When the view
 * model reports UpdateLabelImage, the page draws the bitmap on the main thread and clears IsBusy.
 * On disappearing it unsubscribes and drops all bindings, which OnAppearing then rebuilds.
 */
using CalroLix.Controls;
using CalroLix.Renderers;
using Newtonsoft.Json;
using SharedClasses.CustomControls;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintPreviewPage : ContentPage
    {
        /// <summary>
        /// Shared singleton, so its state outlives each visit to this page.
        /// </summary>
        private PrintPreviewViewModel vm;
        /// <summary>
        /// Created on the first image and reused afterwards; later images are swapped in through
        /// ChangeLabel.
        /// </summary>
        private PPRenderer pRenderer;

        public PrintPreviewPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // With a top safe-area inset the row becomes 27 plus the inset (an inset of 44 gives
            // 71); otherwise the XAML height is kept.
            navRow.HeightRequest = (App.TopSafeArea > 0 ? 27 + App.TopSafeArea : navRow.HeightRequest);

            if (App.TopSafeArea > 0)
            {
                BackChevron.Margin = new Thickness(3, 4, 0, 0);
                backLabel.Margin = new Thickness(4, 4, 0, 0);
            }

            if (PrintButton.Text.Length >= 10)
            {
                PrintButton.FontSize = 24;
            }

            // Subscribing here matters because the first OnAppearing sees a non-null
            // BindingContext and skips its own subscription.
            BindingContext = vm = PrintPreviewViewModel.Instance;
            landscapeView.BindingContext = BindingContext;
            vm.PropertyChanged += Vm_PropertyChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {     
                // A null context means OnDisappearing ran earlier, so bindings and the handler are
                // restored only then, which avoids subscribing twice.
                if (BindingContext == null)
                {
                    BindingContext = vm;
                    landscapeView.BindingContext = vm;
                    // The pickers' own null contexts are cleared so they inherit the view model.
                    Template.ClearValue(BindingContextProperty);
                    Printer.ClearValue(BindingContextProperty);
                    Template.SetBinding(Picker.SelectedItemProperty, "SelectedLabelTemplate", BindingMode.Default);
                    Printer.SetBinding(Picker.SelectedItemProperty, "SelectedPrinterSetup", BindingMode.Default);
                    landscapeView.ResetBindings();
                    vm.PropertyChanged += Vm_PropertyChanged;
                }
                // Added on every appearance and removed in OnDisappearing, so only one
                // subscription is active at a time.
                DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;

                bool isLandscape = (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape);
                landscapeGrid.IsVisible = isLandscape;
                portraitGrid.IsVisible = !isLandscape;

                // Opacity is matched to visibility because the rotation handler fades between the
                // two grids.
                landscapeGrid.Opacity = (landscapeGrid.IsVisible ? 1 : 0);
                portraitGrid.Opacity = (portraitGrid.IsVisible ? 1 : 0);

                if (vm != null)
                {
                    // Check the nav arg passed in.  If a FoodItemDisplay is there, then populate the labeldetails with it
                    object obj = AppSettings.NavArg;

                    if (obj is FoodItemsDisplay fd)
                    {
                        vm.Fid = fd;

                        // InitAsync is not awaited. Its result arrives through PropertyChanged,
                        // which can fire off the UI thread.
                        _ = Task.Run(async () =>
                        {
                            await vm.InitAsync(fd);
                        }).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e1)
            {
               
            }
        }
                
        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to this property, and ignores it while the bitmap is still null.
            if (string.Equals(e.PropertyName, nameof(vm.UpdateLabelImage)))
            {
                if (vm.labelBitmap != null)
                {
                    UpdateLabelImage(vm.Fid, vm.labelBitmap);
                }
            }
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            if (e.DisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                // The fades are not awaited, so visibility changes at once while the fade runs.
                // The hidden grid ends at opacity 0, ready for its next fade-in.
                portraitGrid.FadeTo(0, 550, Easing.Linear);
                portraitGrid.IsVisible = false;
                landscapeGrid.IsVisible = true;
                landscapeGrid.FadeTo(1, 550, Easing.Linear);
            }
            else
            {
                portraitGrid.IsVisible = true;
                portraitGrid.FadeTo(1, 550, Easing.Linear);
                landscapeGrid.FadeTo(0, 550, Easing.Linear);                
                landscapeGrid.IsVisible = false;
            } 
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            try
            {
                DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
                if (vm != null)
                {
                    vm.ClearTemplate();
                    vm.PropertyChanged -= Vm_PropertyChanged;
                }

                // Only the canvas is detached; pRenderer stays in its field for the next visit.
                PrintPreviewCanvas.Renderer = null;
                landscapeView.ClearData();
                Template.RemoveBinding(Picker.SelectedItemProperty);
                Printer.RemoveBinding(Picker.SelectedItemProperty);
                Template.BindingContext = null;
                Printer.BindingContext = null;
                // Clearing the page context is what makes the next OnAppearing rebind.
                BindingContext = null;
            }
            catch (Exception e1)
            {
               
            }
        }

        public void UpdateLabelImage(object obj, SKBitmap e)
        {           
            // Marshalled to the main thread because the view model can raise the change from a
            // background task.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Capped at 600: a 900-pixel-tall bitmap gives 600, a 400-pixel one gives 400.
                    // The same value is stored in vm.ImgHeight.
                    ImageGrid.HeightRequest = vm.ImgHeight =
                        (e.Height > 600 ? 600 : e.Height);                  
                    PrintPreviewCanvas.Renderer = pRenderer ?? (pRenderer = new PPRenderer(e, false));

                    // ChangeLabel is not awaited, so the landscape view updates without waiting
                    // for the canvas.
                    _ = (PrintPreviewCanvas.Renderer as PPRenderer).ChangeLabel(e).ConfigureAwait(false);

                    landscapeView.UpdateLabelImage(obj, e);
                }
                //ignore all errors that could come through on IsBusy being set to false if the user left the print preview page
                catch (Exception e1)
                {
                }
                finally
                {
                    // Runs even when drawing throws, so the busy state is always released.
                    vm.IsBusy = false;
                }
            });
        }
    }
}
