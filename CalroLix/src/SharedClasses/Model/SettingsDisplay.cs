
/*
 * A display pair of a name string and a link string.
 */
namespace SharedClasses.Model
{
    public class SettingsDisplay
    {
        public string Name { get; set; }
        public string Link { get; set; }
    }
}
