/*
 * Runs a print-preview screen for one food item. It loads label templates and printer setups,
 * picks the active printer and a template, builds the prompt fields the user fills in, renders a
 * preview bitmap and sends the label to a printer. One lazily created instance is shared, and
 * InitAsync must receive a FoodItemsDisplay before previewing or printing, because Fid feeds
 * preview building, printing and history logging. Prompt entries are saved as JSON in user info so
 * they can be restored within a preservation window. A print tap may first start a silent Zebra
 * reset; otherwise it prints or shows a demo alert, logs history and tracking events, and
 * navigates back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using Newtonsoft.Json;
using CalroLix.LiteViews;
using CalroLix.Pages;
using CalroLix.Renderers;
using CalroLix.ViewModel;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using SkiaSharp;
using System.Collections.ObjectModel;
using SharedClasses.PrintingLogic;
using SharedClasses.CustomControls;
using CalroLix.Properties;

namespace SharedClasses.ViewModel
{
	/// <summary>
	/// Singleton view model; the private constructor and the Lazy field below are the only way to
	/// get an instance.
	/// </summary>
	internal sealed class PrintPreviewViewModel : BaseViewModel
	{
		/// <summary>
		/// Latest preview image, written by ExecuteSelectedTemplate, ExecutePrint and
		/// UpdateLabelImage, and encoded to base64 into each label history record.
		/// </summary>
		public SKBitmap labelBitmap;
		/// <summary>
		/// ExecutionAndPublication makes the constructor run once even if Instance is first read on
		/// several threads at the same time.
		/// </summary>
		private static readonly Lazy<PrintPreviewViewModel> instance =
			new Lazy<PrintPreviewViewModel>(() => new PrintPreviewViewModel(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

		/// <summary>
		/// Template that was selected when InitAsync finished; ChangeTemplateCommand compares
		/// against it and skips tracking and re-rendering when the picker still shows that
		/// template.
		/// </summary>
		private LabelTemplate lastSelectedLabel;
		private List<LabelTemplate> labelTemplates;
		private List<PrinterSetup> printerSetups;
		private ObservableCollection<PromptFields> promptFieldsContent;
		private String promptText;
		private readonly BuildLabel _buildLabel;
		private IRenderer renderer;
		private LabelTemplate selectedLabelTemplate;
		private PrinterSetup selectedPrinterSetup;
		private bool isBusy;
		private bool resetShowing;
		private bool resetPaused;
		private int imgHeight;
		/// <summary>
		/// Seconds that saved prompt values stay reusable, read from user info in BuildPromptFields
		/// and defaulting to 30.
		/// </summary>
		private int ppTime;
		public bool IsBusy
		{
			get { return isBusy; }
			set
			{
				isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		/// <summary>
		/// Portrait height of the prompt area, recomputed by SetPromptFieldHeight whenever the
		/// prompt list is rebuilt.
		/// </summary>
		private int _adjustPromptHeight = 100;
		public int AdjustPromptHeight
		{
			get => _adjustPromptHeight;
			set
			{
				_adjustPromptHeight = value;
				OnPropertyChanged(nameof(AdjustPromptHeight));
			}
		}

		private int _adjustPromptLandHeight = 100;
		public int AdjustPromptLandHeight
		{
			get => _adjustPromptLandHeight;
			set => SetProperty(ref _adjustPromptLandHeight, value);
		}

		/// <summary>
		/// One-shot flag used by AutoResetPrinter: set after a reset starts, and cleared by the
		/// next print tap, which then prints normally.
		/// </summary>
		public bool ResetShowing
		{
			get => resetShowing;
			set
			{
				if (resetShowing == value) return;
				resetShowing = value;
				OnPropertyChanged(nameof(ResetShowing));
			}
		}

		/// <summary>
		/// True for the 40 seconds after an automatic printer reset starts, then cleared by the
		/// timer in AutoResetPrinter.
		/// </summary>
		public bool ResetPaused
		{
			get => resetPaused;
			set
			{
				if (resetPaused == value) return;
				resetPaused = value;
				OnPropertyChanged(nameof(ResetPaused));
			}
		}

		public static PrintPreviewViewModel Instance => instance.Value;

		/// <summary>
		/// These defaults match the enabled state that ValidatePrinterUserIteraction sets;
		/// labelCount and _labelStrCount are kept in step by the LabelStrCount setter.
		/// </summary>
		bool _isPrintEnabled = true;
		string _printBackgroundColor = "#0081C6";
		string _printButtonImage = "printIcon.png";
		int labelCount = 1;
		string _labelStrCount = "1";

		private PrintPreviewViewModel()
		{
			// The handler is attached only while the static event has no subscribers, so this
			// instance is not added to it a second time.
			if (LabelViewModel.eventHandler == null)
			{
				LabelViewModel.eventHandler += UpdateLabelImage;
			}

			IsBusy = true;
			// Plus and Minus go through LabelStrCount so the validator and parse run; from 1,
			// Minus gives "0", which makes labelCount 0, and ExecutePrint then refuses to print.
			MinusCommand = new Command(() =>
			{
				LabelStrCount = (labelCount - 1).ToString();
			});
			PlusCommand = new Command(() =>
			{
				LabelStrCount = (labelCount + 1).ToString();
			});
			PrintLabel = new Command(async () => await ExecutePrint().ConfigureAwait(false));
			ClosePrintPreview = new Command(async () => await CloseWindow().ConfigureAwait(false));
			// Tracks the change and re-renders the preview only when the picked template differs
			// from the one captured at the end of InitAsync.
			ChangeTemplateCommand = new Command(async () =>
			{
				if (SelectedLabelTemplate != lastSelectedLabel)
				{
					TrackEvent.dictEvent.Clear();
					TrackEvent.dictEvent.Add("Template Changed", SelectedLabelTemplate.Description);
					TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
					await ExecuteSelectedTemplate().ConfigureAwait(false);
				}
			});
			UnfocusCommand = new Command(async () => await TextFieldOffFocus().ConfigureAwait(false));
			TextChangedCommand = new Command(TextFieldChanged);
			_buildLabel = new BuildLabel();
		}

		#region Properties

		public List<LabelTemplate> LabelTemplates
		{
			get { return labelTemplates; }
			set
			{
				labelTemplates = value;
				OnPropertyChanged(nameof(LabelTemplates));
			}
		}

		public List<PrinterSetup> PrinterSetups
		{
			get { return printerSetups; }
			set
			{
				printerSetups = value;
				OnPropertyChanged(nameof(PrinterSetups));
			}
		}

		public PrinterSetup SelectedPrinterSetup
		{
			get { return selectedPrinterSetup; }
			set
			{
				if (value == null) return;

				// With no earlier setup, the ?? substitutes the new setup's own ID, so the
				// comparison is equal and nothing is saved; only a switch between two different
				// setup IDs marks the new one active, copies the current template's ID and type
				// onto it and persists it without awaiting.
				if ((selectedPrinterSetup?.PrinterSetupId ?? value.PrinterSetupId) != value.PrinterSetupId)
				{
					value.IsActive = 1;
					value.LabelTemplateId = SelectedLabelTemplate == null ? value.LabelTemplateId : SelectedLabelTemplate.LabelTemplateId;
					value.LabelTypeId = SelectedLabelTemplate == null ? value.LabelTypeId : SelectedLabelTemplate.LabelTypeId;
					PrinterSetupDataSource.UpdateSelectedPrinterAsync(value);
				}
				selectedPrinterSetup = value;
				OnPropertyChanged(nameof(SelectedPrinterSetup));
			}
		}

		public LabelTemplate SelectedLabelTemplate
		{
			get { return selectedLabelTemplate; }
			set
			{
				if (value != null)
				{
					selectedLabelTemplate = value;
				}
				// A null value is ignored entirely. Work runs only when the template differs from
				// the printer setup's stored template; e.g. setup template 5 and a chosen template
				// 7 update the printer, rebuild prompts and render a new preview on a pool thread.
				// With no printer setup the ?? makes both sides equal, so nothing runs.
				if (value != null && (SelectedPrinterSetup?.LabelTemplateId ?? value.LabelTemplateId) != value.LabelTemplateId)
				{
					UpdatePrinter();
					BuildPromptFields();
					Task.Run(async () => await ExecuteSelectedTemplate().ConfigureAwait(false));
				}

				if (value != null) OnPropertyChanged(nameof(SelectedLabelTemplate));
			}
		}

		public String LabelStrCount
		{
			get { return _labelStrCount; }
			set
			{
				// Returning on an unchanged value stops re-entrant updates; a failed parse leaves
				// labelCount at 0, which blocks printing.
				if (value == null || LabelStrCount == value) return;
				_labelStrCount = Extensions.NumberValidator(value);
				Int32.TryParse(LabelStrCount, out this.labelCount);
				OnPropertyChanged(nameof(LabelStrCount));
			}
		}

		public bool IsPrintEnabled
		{
			get => _isPrintEnabled;
			set => SetProperty(ref _isPrintEnabled, value);
		}

		public string PrintBackgroundColor
		{
			get => _printBackgroundColor;
			set => SetProperty(ref _printBackgroundColor, value);
		}

		public string PrintButtonImage
		{
			get => _printButtonImage;
			set => SetProperty(ref _printButtonImage, value);
		}

		private bool _IsClippedToBounds;
		public int ImgHeight
		{
			get { return imgHeight; }
			set { SetProperty(ref imgHeight, value); }
		}

		public bool IsClippedToBounds
		{
			get => _IsClippedToBounds;
			set => SetProperty(ref _IsClippedToBounds, value);
		}

		/// <summary>
		/// Food item being previewed; set by InitAsync and replaced by UpdateLabelImage.
		/// </summary>
		public FoodItemsDisplay Fid { get; set; }
		public ICommand ClosePrintPreview { get; set; }
		public ICommand MinusCommand { get; set; }
		public ICommand PlusCommand { get; set; }
		public ICommand PrintLabel { get; set; }
		public ICommand ChangeTemplateCommand { get; set; }
		public ICommand UnfocusCommand { get; set; }

		public ICommand TextChangedCommand { get; set; }

		public ObservableCollection<PromptFields> PromptFieldContent
		{
			get { return promptFieldsContent; }
			set
			{
				promptFieldsContent = value;
				OnPropertyChanged(nameof(PromptFieldContent));
			}
		}

		public String PromptText
		{
			get { return promptText; }
			set
			{
				promptText = value;
				OnPropertyChanged(nameof(PromptText));
			}
		}

		/// <summary>
		/// JSON of the prompt fields, written by SavePromptFields and read back by
		/// BuildPromptFields for preservation.
		/// </summary>
		public string PromptLabel { get; set; }
		public string PromptUserData { get; set; }

		public IRenderer Renderer
		{
			get { return renderer; }
			set
			{
				renderer = value;
				OnPropertyChanged(nameof(Renderer));
			}
		}
		#endregion

		/// <summary>
		/// Persists the currently selected template on the selected printer setup.
		/// </summary>
		private void UpdatePrinter()
		{
			PrinterSetupDataSource.UpdateLabelTemplate(SelectedPrinterSetup, SelectedLabelTemplate);
		}

		/// <summary>
		/// Disables the print button while any required prompt is blank; a null prompt list counts
		/// as nothing required, so printing stays enabled.
		/// </summary>
		public void ValidatePrinterUserIteraction()
		{
			if (PromptFieldContent != null)
			{
				if (PromptFieldContent.Any(p => p.IsRequired && string.IsNullOrWhiteSpace(p.PromptText)))
				{
					IsPrintEnabled = false;
					PrintBackgroundColor = "#DDDDDD";
					PrintButtonImage = "GreyPrintIcon.png";
					return;
				}
			}
			IsPrintEnabled = true;
			PrintBackgroundColor = "#0081C6";
			PrintButtonImage = "printIcon.png";
		}

		/// <summary>
		/// Order matters: lists load first, the printer is chosen before the template because the
		/// template setter and BuildPromptFields read the printer's template ID, and the refresh
		/// flag for this page is cleared last so each pending refresh forces exactly one reload.
		/// </summary>
		public override async Task InitAsync<T>(T arg)
		{
			try
			{
				Fid = arg as FoodItemsDisplay;
				Title = Fid?.CategoryDesc;
				IsBackButtonVisible = true;
				// Resetting the tap counter allows one print per visit to the page.
				tappedCount = 0;

				bool isRefreshData = AppSettings.PagesForDataRefresh.Where(l => l.Equals(typeof(PrintPreviewPage))).Any();

				if (LabelTemplates == null || !LabelTemplates.Any() || isRefreshData)
				{
					LabelTemplates = LabelTemplateDataSource.GetAllLabelTemplateStatic();
				}

				if (PrinterSetups == null || !PrinterSetups.Any() || isRefreshData)
				{
					PrinterSetups = await PrinterSetupDataSource.GetPrinterSetupAsync();
				}


				if (SelectedPrinterSetup == null || isRefreshData)
				{
					// Falls back to a placeholder setup with ID 0 when no setup is active.
					var activePrinter = PrinterSetups.Where(p => p.IsActive == 1)?.FirstOrDefault() ?? new PrinterSetup { FriendlyName = "No Printer.", PrinterSetupId = 0 };
					SelectedPrinterSetup = activePrinter;
				}						                                                           

				// A template set on the food item takes precedence; if it is missing from the
				// list, the first template is used.
				if (Fid.LabelTemplateId != 0)
				{
					SelectedLabelTemplate = LabelTemplates.Where(labelTemplate => labelTemplate.LabelTemplateId == Fid.LabelTemplateId).FirstOrDefault()
					                        ?? LabelTemplates.FirstOrDefault();
				}

				// Otherwise the printer's stored template is used, but only on first selection or
				// during a forced refresh, so a template the user picked survives re-entry.
				if (Fid.LabelTemplateId == 0 && (SelectedLabelTemplate == null || isRefreshData))
				{
					SelectedLabelTemplate = LabelTemplates.Where(labelTemplate => labelTemplate.LabelTemplateId == (SelectedPrinterSetup?.LabelTemplateId ?? 0)).FirstOrDefault()
					                        ?? LabelTemplates.FirstOrDefault();
				}

				// Snapshot that ChangeTemplateCommand compares against.
				lastSelectedLabel = SelectedLabelTemplate;

				BuildPromptFields();

				if (isRefreshData)
				{
					AppSettings.PagesForDataRefresh.Remove(typeof(PrintPreviewPage));
				}
			}
			catch (Exception Ex) { }
		}

		/// <summary>
		/// Returns the stored printer setups with any empty friendly name replaced by the printer
		/// name.
		/// </summary>
		private static List<PrinterSetup> ValidateFriendlyName()
		{
			var lstPrinterSetup = new List<PrinterSetup>();
			foreach (var p in PrinterSetupDataSource.GetPrinterSetup())
			{
				if (string.IsNullOrEmpty(p.FriendlyName))
				{
					p.FriendlyName = p.PrinterName;
				}
				lstPrinterSetup.Add(p);
			}
			return lstPrinterSetup;
		}

		/// <summary>
		/// Resets the label count to one through the validated LabelStrCount setter.
		/// </summary>
		public Task ClearTemplate()
		{
			IsBusy = true;
			LabelStrCount = "1";
			IsBusy = false;
			return Task.CompletedTask;
		}
		/// <summary>
		/// The "UpdateLabelImage" notification is raised even when rendering fails, so the view
		/// reloads whatever labelBitmap holds, which is then the previous image.
		/// </summary>
		private async Task ExecuteSelectedTemplate()
		{
			IsBusy = true;
			try
			{
				labelBitmap = await _buildLabel.CreateLabelPreview(Fid).ConfigureAwait(false);
			}
			catch (Exception Ex)
			{
				TrackEvent.TrackThisError(Ex, "ExecuteSelectedTemplate");
			}
			OnPropertyChanged("UpdateLabelImage");
			IsBusy = false;
		}

		/// <summary>
		/// Saves the prompts first, then re-renders the preview, then re-checks which required
		/// prompts are still blank.
		/// </summary>
		private async Task TextFieldOffFocus()
		{
			SavePromptFields();
			await ExecuteSelectedTemplate().ConfigureAwait(false);
			ValidatePrinterUserIteraction();
		}

		private void TextFieldChanged()
		{
			ValidatePrinterUserIteraction();
		}

		private async Task ExecutePrint()
		{
			// A tap that starts a Zebra reset is consumed here. The next tap finds ResetShowing
			// true, clears it, gets false back and goes on to print.
			if (await AutoResetPrinter()) return;
			// Together with the counter reset in InitAsync, this allows at most one print per
			// visit and no print for a count of zero or less.
			if (labelCount <= 0 || tappedCount >= 1) return;
			tappedCount++;
			try
			{
				SavePromptFields();
				var printerSetup = SelectedPrinterSetup;
				labelBitmap = await _buildLabel.CreateLabelPreview(Fid).ConfigureAwait(false);
				// ReprintString is read after BuildLabelData and stored as the label data in the
				// history record.
				var labelData = BuildData.BuildLabelData(_buildLabel, printerSetup, labelCount, null);

				var reprintData = BuildData.ReprintString;

				// A friendly name containing "DEMO" in any case shows an alert instead of
				// printing, but history and tracking are still recorded.
				if (printerSetup.FriendlyName.Contains("DEMO", StringComparison.OrdinalIgnoreCase))
				{
					await Device.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.DisplayAlert(AppResources.printAlert, AppResources.demo_print_msg, "Ok").ConfigureAwait(false));
				}
				else
				{
					await DependencyService.Get<IBluetoothCall>(DependencyFetchTarget.GlobalInstance).Print(labelData, SelectedPrinterSetup, false).ConfigureAwait(false);
				}

				await LogLabelHistory(printerSetup, _buildLabel, reprintData).ConfigureAwait(false);
				TrackEvent.dictEvent.Clear();
				TrackEvent.dictEvent.Add("Printer Name", printerSetup.PrinterName);
				TrackEvent.dictEvent.Add("Friendly Name", printerSetup.FriendlyName);
				TrackEvent.dictEvent.Add("Food Item", Fid.Description);
				TrackEvent.dictEvent.Add("Label Count", labelCount.ToString(CultureInfo.CurrentCulture));
				TrackEvent.dictEvent.Add("Label Template", SelectedLabelTemplate.Description);
				TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
			}
			catch (Exception Ex)
			{
				TrackEvent.TrackThisError(Ex, "ExecutePrint");
			}
			finally
			{
				// Navigates back whether printing succeeded or failed.
				await NavService.GoBack();
			}
		}		

		private async Task<bool> AutoResetPrinter()
		{
			// The assignment expression returns the new value, false, so printing continues.
			if (ResetShowing) return ResetShowing = false;
			if (SelectedPrinterSetup?.PrinterType != PrinterType.Zebra) return false;

			// Check for last auto reset
			var lastAutoReset = GetLastAutoReset(SelectedPrinterSetup.PrinterName);
			// Limits resets to one per printer name per AutoResetDuration; e.g. with a one-hour
			// duration and a reset 30 minutes ago, this returns false and the print goes ahead.
			if (lastAutoReset + AppSettings.AutoResetDuration > DateTime.Now) return false;

			// Save new last auto reset
			SetLastAutoReset(SelectedPrinterSetup.PrinterName, DateTime.Now);

			var resetVM = new ResetPrinterExecuteViewModel() { IsSilentExecute = true };
			resetVM.Init(SelectedPrinterSetup);
			resetVM.ResetPrinterCommand.Execute(null);

			ResetPaused = true;
			ResetShowing = true;

			// The callback returns false, so the timer fires once and clears ResetPaused after 40
			// seconds.
			Device.StartTimer(TimeSpan.FromSeconds(40), () =>
			{
				ResetPaused = false;
				return false;
			});

			return true;
		}

		/// <summary>
		/// Stored per printer name; DateTime.MinValue when no reset has been recorded, so a
		/// printer's first print always triggers a reset.
		/// </summary>
		private static DateTime GetLastAutoReset(string printerName) => Preferences.Get($"LastAutoReset_{printerName}", DateTime.MinValue);

		private static void SetLastAutoReset(string printerName, DateTime lastAutoReset) => Preferences.Set($"LastAutoReset_{printerName}", lastAutoReset);

		private async Task CloseWindow()
		{
			await NavService.GoBack().ConfigureAwait(false);
		}

		/// <summary>
		/// Runs on a pool thread without being awaited and sets PromptFieldContent from there.
		/// Prompts come from the template stored on the selected printer setup, not directly from
		/// SelectedLabelTemplate.
		/// </summary>
		private void BuildPromptFields()
		{
			var t = Task.Run(() =>
			{
				var lsPromptFields = new ObservableCollection<PromptFields>();

				// This return happens before the try, so the finally block does not run and
				// earlier prompts and heights stay as they were.
				if (SelectedPrinterSetup?.LabelTemplateId == 0) return;

				try
				{
					var labelElements = LabelElementDataSource.DynamicPromptData(SelectedPrinterSetup.LabelTemplateId);

					// With no prompt elements the list becomes null; the finally block then
					// re-enables printing and shrinks the prompt area to 10 and 100.
					if (labelElements.Count == 0)
					{
						PromptFieldContent = null;
						return;
					}

					var lsPP = UserInfoDataSource.GetUserInfo("Prompt Preservation");
					Int32.TryParse(lsPP?.Value, out ppTime);
					// A missing, zero or negative setting becomes 30 seconds.
					ppTime = ppTime <= 0 ? 30 : ppTime;

					var existingValue = UserInfoDataSource.GetUserInfo("PromptFieldContent");

					// logic for prompt preservation...
					PromptUserData = existingValue?.Value ?? string.Empty;
					if (existingValue != null && !string.IsNullOrWhiteSpace(existingValue.Value))
					{
						// only preserve values that are newer than the preservation time (normal app use case is minimizing the app and returning)
						if (DateTime.Now.Ticks >= existingValue.Modified.AddSeconds(ppTime - 3).Ticks)
							PromptUserData = string.Empty;
					}

					// An empty string deserializes to null here, so every prompt then starts
					// blank.
					var prevData = JsonConvert.DeserializeObject<ObservableCollection<PromptFields>>(PromptUserData);

					int i = 0;
					while (i < labelElements.Count)
					{
						var thisPromptLabel = !string.IsNullOrEmpty(labelElements[i].Text) ? labelElements[i].Text ?? "" : "Missing";
						// Earlier values are matched by equation text, not by position, so a
						// reordered template still gets the right values back.
						var prevText = prevData?.FirstOrDefault(p => p.Equation == labelElements[i].Equation)?.PromptText ?? "";

						var pf = new PromptFields()
						{
							PromptText = prevText,
							PromptLabel = string.IsNullOrEmpty(thisPromptLabel) ? labelElements[i].Text : thisPromptLabel,
							LabelElementId = labelElements[i].LabelElementId,
							LabelTemplateId = labelElements[i].LabelTemplateId,
							Equation = labelElements[i].Equation
						};

						// Required?
						if (labelElements[i].Equation.Contains("{REQ", StringComparison.OrdinalIgnoreCase))
						{
							pf.IsRequired = true;
							pf.RequiredText = "Required";
						}
						else
						{
							pf.IsRequired = false;
						}

						lsPromptFields.Add(pf);
						i++;
					}
					PromptFieldContent = lsPromptFields;
				}
				catch (Exception ex)
				{
					TrackEvent.TrackThisError(ex, "BuildPromptFields");
				}
				finally
				{
					ValidatePrinterUserIteraction();
					SetPromptFieldHeight();
				}
			});
		}

		/// <summary>
		/// e.g. 3 prompts: divCount is round(1.5) = 2, giving 210; on a page narrower than 600 it
		/// becomes 3 × 120 = 360, and the landscape height is 360. A single prompt gives 120 for
		/// both heights.
		/// </summary>
		private void SetPromptFieldHeight()
		{
			try
			{
				if (PromptFieldContent != null && PromptFieldContent.Count > 0)
				{
					int divCount = (int)Math.Round(PromptFieldContent.Count / 2m, MidpointRounding.AwayFromZero);
					AdjustPromptHeight = (divCount * 100) + 10;
					AdjustPromptHeight = PromptFieldContent?.Count == 1 ? 120 : AdjustPromptHeight;
					if (Application.Current.MainPage.Width < 600)
					{
						AdjustPromptHeight = PromptFieldContent?.Count == 1 ? 120 : (PromptFieldContent.Count) * 120;
					}
					AdjustPromptLandHeight = PromptFieldContent != null ? PromptFieldContent.Count * 120 : 100;
				}
				else
				{
					AdjustPromptHeight = 10;
					AdjustPromptLandHeight = 100;
				}
			}
			catch(Exception Ex)
			{
				TrackEvent.TrackThisError(Ex, "SetPromptFieldHeight");
			}
		}

		/// <summary>
		/// Stores the current prompt values and flags the batch detail pages for refresh when their
		/// selected template or printer differs from this page's.
		/// </summary>
		private void SavePromptFields()
		{
			/* Save Prompts (in case of inadvertent close) */
			try
			{
				// A null list serializes to "null", which is stored as an empty string so
				// BuildPromptFields treats it as no saved data.
				PromptUserData = (JsonConvert.SerializeObject(PromptFieldContent) == "null") ? "" : JsonConvert.SerializeObject(PromptFieldContent);
				UserInfoDataSource.UpdateUserInfo(new UserInfo { Key = "PromptFieldContent", Value = PromptUserData });

				// Since this page can be first-accessed from batch detail, we need to refresh 
				// the records in those pages if we come from this view.
				if (!AppSettings.PagesForDataRefresh.Where(lt => lt.Equals(typeof(BatchDetailPage)) || lt.Equals(typeof(LiteBatchDetailView))).Any())
				{
					if ((BatchDetailViewModel.Instance.SelectedLabelTemplate != null && BatchDetailViewModel.Instance.SelectedLabelTemplate?.LabelTemplateId != SelectedLabelTemplate?.LabelTemplateId) ||
					    (BatchDetailViewModel.Instance.SelectedPrinterSetup != null && BatchDetailViewModel.Instance.SelectedPrinterSetup?.PrinterSetupId != SelectedPrinterSetup?.PrinterSetupId))
					{
						AppSettings.PagesForDataRefresh.Add(typeof(BatchDetailPage));
						AppSettings.PagesForDataRefresh.Add(typeof(LiteBatchDetailView));
					}
				}
			}
			catch (Exception Ex)
			{

			}
		}

		/// <summary>
		/// Location and the custom string are built before the try, so a failure there reaches the
		/// catch in ExecutePrint. Template and printer IDs come from the setup, while the template
		/// description comes from SelectedLabelTemplate.
		/// </summary>
		private async Task LogLabelHistory(PrinterSetup printerSetup, BuildLabel bl, string ZPLData)
		{
			var location = LocationDataSource.GetLocation();
			var custom = BuildCustomString(PromptFieldContent);

			try
			{
				await LabelHistoryDataSource.InsertLabelHistoryAsync(new LabelHistory
				{
					PrinterSetupId = printerSetup.PrinterSetupId,
					PrinterId = printerSetup.PrinterId,
					MediaTypeId = printerSetup.MediaTypeId,
					LabelTypeId = printerSetup.LabelTypeId,
					LabelTemplateId = printerSetup.LabelTemplateId,
					CategoryId = Fid.CategoryId,
					FoodItemId = Fid.FoodItemId,
					FoodItemListId = Fid.FoodItemListId,
					LocationId = location.LocationId,
					LocationCode = location.LocationCode,
					PrimaryDescription = Fid.Description,
					Qty = labelCount,
					UserName = AppSettings.UserSession?.Username,
					TimeStamp = DateTime.Now,
					PrintDateTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds(),
					Custom = custom,
					LabelData = ZPLData,
					LabelImage = EncodeDecodeLogic.EncodeToBase64(labelBitmap),
					AccountId = location.AccountId,
					AccountDescription = AppSettings.UserSession?.AccountDescription,
					EndUserLoginId = AppSettings.UserSession.EndUserLoginId,
					FullName = AppSettings.UserSession?.FullName,
					LocationDescription = location.Description,
					ExpDate = bl.ExpDate,
					FoodItemDescription = Fid.PrimaryDescription,
					LabelTemplateDescription = (SelectedLabelTemplate == null ? String.Empty : SelectedLabelTemplate.Description),
					Printer = printerSetup.PrinterName,
					DeviceId = AppSettings.UserSession.DeviceId,
				}).ConfigureAwait(false);
			}
			catch (Exception Ex)
			{
			}
		}

		/// <summary>
		/// Returns JSON mapping each prompt label plus its index to the entered text, or an empty
		/// string when there is no list.
		/// </summary>
		private static string BuildCustomString(ObservableCollection<PromptFields> pf)
		{
			if (pf == null) return "";
			var custom = new Dictionary<string, string>();
			int x = 0;
			string LabelField = "";
			foreach (var p in pf)
			{
				// The index suffix keeps keys unique, so two prompts labelled "Name" become
				// "Name_0" and "Name_1" and Dictionary.Add does not throw.
				LabelField = p.PromptLabel + "_" + x++;
				custom.Add(LabelField, p.PromptText);
			}
			return JsonConvert.SerializeObject(custom);
		}

		/// <summary>
		/// Handler for LabelViewModel's event; it replaces the food item and bitmap and raises the
		/// same "UpdateLabelImage" notification that ExecuteSelectedTemplate uses.
		/// </summary>
		public void UpdateLabelImage(object item, SKBitmap sKBitmap)
		{
			Fid = item as FoodItemsDisplay;
			labelBitmap = sKBitmap;
			OnPropertyChanged(nameof(UpdateLabelImage));
		}
	}
}
