/*
 * Contract that imports an AccountLocation and deletes a file, returning a string.
 */
using SharedClasses;

namespace CalroLix.Interfaces
{
    public interface IGetFileLogic
    {
        AccountLocation ImportData();
        string DeleteFile();
    }
}
