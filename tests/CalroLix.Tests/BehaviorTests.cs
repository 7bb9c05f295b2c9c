using SharedClasses.Behaviors;
using SharedClasses.Model;
using Xamarin.Forms;
using Xunit;

namespace CalroLix.Tests
{
    public class BehaviorTests
    {
        [Fact]
        public void ToggledListSwitchWritesItsStateToTheRowBeforeTheCommandSavesIt()
        {
            TestPhone.Start();
            var row = new FoodItemList { FoodItemListId = 7, IsActive = 1 };
            object saved = null;
            int savedState = -1;
            var toggle = new Switch { IsToggled = true };
            toggle.Behaviors.Add(new FoodItemListViewBehavior
            {
                EventName = "Toggled",
                Converter = new ToggledConverter(),
                CommandParameter = row,
                Command = new Command<object>(o => { saved = o; savedState = ((FoodItemList)o).IsActive; }),
            });

            toggle.IsToggled = false;

            Assert.Same(row, saved);
            Assert.Equal(0, savedState);
        }
    }
}
