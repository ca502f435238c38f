// Stand-in for the field-work web API: endpoints for executed work orders and photos (actions 3, 13, 16, 19).
public static partial class Endpoints
{
    public static void MapBusca(WebApplication app, Store store)
    {
    }
}
