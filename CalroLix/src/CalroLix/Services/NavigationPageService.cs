/*
 * A NavigationPage that starts at the given root page. Its child-added, appearing and
 * size-allocated overrides only call the base implementations.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalroLix.Services
{
    public class NavigationPageService : NavigationPage
    {		
        public NavigationPageService(Page page): base(page)
        {
        }

		protected override void OnChildAdded(Element child)
		{
			base.OnChildAdded(child);
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
		}
    }
}
