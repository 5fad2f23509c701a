/// <summary>
/// A root of the getRoots answer, as UIPage_Statistic keeps them by id.
/// </summary>
public class DC_GetRootsItem
{
}
