/*
 * Release note with no SQLite mapping. CreateDate is a string, while ReleaseNotes uses
 * DateTimeOffset.
 */
namespace SharedClasses.Model
{
    public class ReleaseNote
    {
        public int ReleaseNoteID { get; set; }
        public string VersionNumber  { get; set; }
        public string NoteDescription { get; set; }
        public string CreateDate { get; set; }
    }
}
