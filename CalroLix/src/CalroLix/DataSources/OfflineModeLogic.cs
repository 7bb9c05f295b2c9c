/*
 * Declares the OfflineModeLogic class, which has no members.
 */
namespace CalroLix.DataSources
{
    class OfflineModeLogic
    {
	}
}
