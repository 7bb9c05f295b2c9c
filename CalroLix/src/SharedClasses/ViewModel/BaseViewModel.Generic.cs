using CalroLix.Interfaces;

namespace SharedClasses.ViewModel
{
	/// <summary>
	/// Adds an Init overload that takes a typed parameter.
	/// </summary>
	public class BaseViewModel<TParameter>: BaseViewModel
	{
		protected BaseViewModel(INavService navService): base(navService)
		{
		}

		/// <summary>
		/// Used for the page initialized
		/// </summary>
		/// <remarks>You will not pass a parameter here</remarks>
		public override void Init()
		{
			// The parameterless Init forwards default(TParameter), which is null for reference
			// types.
			Init(default(TParameter));	
		}

		public virtual void Init(TParameter parameter)
		{
		}
	}
}
