/*
 * Lists the modes a page can open in, and basePage uses VIEWx when none is given.
 */
namespace ShareTable
{
    public enum PageFormStatus { ADD, MODIFY, DELETE, VIEWx }
}
