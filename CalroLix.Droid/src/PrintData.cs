namespace CalroLix.Droid
{
    /// <summary>
    /// PrintData has no members; its constructor does nothing.
    /// </summary>
    class PrintData
    {
        public PrintData()
        {

        }
    }
}
