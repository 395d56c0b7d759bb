// Stand-in for the mobile service backend: keeps each table's rows in memory, lists, inserts and
// updates them, and refuses a request whose application key is not the one given with --AppKey.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
string appKey = app.Configuration["AppKey"];
var tables = new ConcurrentDictionary<string, List<JsonObject>>();
List<JsonObject> Rows(string table) => tables.GetOrAdd(table, _ => new List<JsonObject>());

app.Use(async (context, next) =>
{
    if (context.Request.Headers["X-ZUMO-APPLICATION"] != appKey)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        await context.Response.WriteAsJsonAsync(new { message = "The application key is not valid." });
        return;
    }

    await next();
});

app.MapGet("/tables/{table}", (string table) =>
{
    List<JsonObject> rows = Rows(table);
    lock (rows)
    {
        return rows.ToList();
    }
});

app.MapPost("/tables/{table}", (string table, JsonObject row) =>
{
    List<JsonObject> rows = Rows(table);
    row["id"] = Guid.NewGuid().ToString("N");
    lock (rows)
    {
        rows.Add(row);
    }

    return row;
});

app.MapPatch("/tables/{table}/{id}", (string table, string id, JsonObject row) =>
{
    List<JsonObject> rows = Rows(table);
    row["id"] = id;
    lock (rows)
    {
        int index = rows.FindIndex(old => (string)old["id"] == id);
        if (index < 0)
        {
            return Results.NotFound(new { message = "No row has the id " + id + "." });
        }

        rows[index] = row;
    }

    return Results.Ok(row);
});

app.Run();
