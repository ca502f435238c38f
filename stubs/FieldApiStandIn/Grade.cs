// Stand-in for the field-work web API: endpoints for reading grids and single readings (actions 7, 8, 15).
public static partial class Endpoints
{
    public static void MapGrade(WebApplication app, Store store)
    {
    }
}
