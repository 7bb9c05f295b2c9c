using CalroLix.Interfaces;

namespace SharedClasses.ViewModel
{
	/// <summary>
	/// Validation base with a typed Init parameter; the parameterless Init passes
	/// default(TParameter).
	/// </summary>
	public class BaseValidationViewModel<TParameter>: BaseValidationViewModel
	{
		protected BaseValidationViewModel(INavService navService): base(navService)
		{
		}

		/// <summary>
		/// Used for the page initialized
		/// </summary>
		/// <remarks>You will not pass a parameter here</remarks>
		public override void Init()
		{
			Init(default(TParameter));
		}

		public virtual void Init(TParameter parameter)
		{
		}
	}
}
