/*
 * Wrapper for a GET_ROOTS reply. GetItemByRoot does a linear search and returns the first item
 * whose root matches, or null; response must not be null.
 */
using System.Collections.Generic;

public class DC_Receive_GetRootsData
{
    public List<DC_UserStatisticItem> response;

    public DC_UserStatisticItem GetItemByRoot(string root)
    {
        foreach (DC_UserStatisticItem item in response)
            if (item.root == root)
                return item;

        return null;
    }
}
