/*
 * SQLite row holding a Version under a caller-supplied, non-incrementing Key.
 */
using SQLite;

namespace SharedClasses.Model
{
    public class DatabaseVersion
    {
        [PrimaryKey]
        public int Key { get; set; }

        public int Version { get; set; }
    }
}
