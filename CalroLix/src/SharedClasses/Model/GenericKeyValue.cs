/*
 * A plain string key and value pair with no storage attributes.
 */
namespace SharedClasses.Model
{
    public class GenericKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
        
    }
}
