// Stand-in for the field-work web API: endpoints for work orders sent, cancelled and closed (actions 10, 11, 12, 20).
public static partial class Endpoints
{
    public static void MapOs(WebApplication app, Store store)
    {
    }
}
