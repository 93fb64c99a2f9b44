// Stand-in for the game server: answers the game's requests for settings, the shop catalogue,
// purchase checks and progress get/set, whatever host name they were sent to (the game reaches it
// through the http_proxy setting, so requests arrive with absolute URIs). Replies are JSON with
// "c" (result code), "m" (message) and each reply's own keys, as the game's Response classes read
// them. Port: the first argument, else SERVER_PORT, else a free one; printed as "port N".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_PORT");
int port = string.IsNullOrEmpty(portText) ? 0 : int.Parse(portText);

// The catalogue is the game's own src/Resources/ShopConfig.json ({z: update time, d: products});
// the settings are settings.json beside this file. Both are copied next to the program.
JsonObject catalogue = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ShopConfig.json"))).AsObject();
JsonNode settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));
int catalogueTime = (int)catalogue["z"];

// Accounts are known by the token the game sends (the signed-in account id); each gets a number,
// and its progress record is kept in memory.
Dictionary<string, int> accounts = new Dictionary<string, int>();
Dictionary<int, JsonNode> progress = new Dictionary<int, JsonNode>();

WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
WebApplication app = builder.Build();

app.Run(async context =>
{
    IFormCollection form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
    Func<string, string> field = name => form != null ? form[name].ToString() : string.Empty;
    string path = context.Request.Path.Value ?? string.Empty;
    JsonObject reply;
    lock (accounts)
    {
        if (path.EndsWith("/settings")) reply = Ok(new JsonObject { ["d"] = settings.DeepClone() });
        else if (path.EndsWith("/shop/google/validate")) reply = Validate(field("signedData"), field("signature"));
        else if (path.EndsWith("/shop")) reply = Shop(field("z"));
        else if (path.EndsWith("/progress/get")) reply = GetProgress(field("token"));
        else if (path.EndsWith("/progress/set")) reply = SetProgress(field("token"), field("d"));
        else
        {
            context.Response.StatusCode = 404;
            reply = Error(404, "Unknown path " + path);
        }
    }
    context.Response.ContentType = "application/json";
    await context.Response.WriteAsync(reply.ToJsonString());
});

app.Start();
Console.WriteLine("port " + new Uri(app.Urls.First()).Port);
app.WaitForShutdown();

// The catalogue with its update time; 304 when the game already has this update.
JsonObject Shop(string lastUpdate)
{
    int z;
    if (int.TryParse(lastUpdate, out z) && z >= catalogueTime)
    {
        return Code(304, new JsonObject { ["z"] = catalogueTime });
    }
    return Ok(new JsonObject { ["z"] = catalogueTime, ["d"] = catalogue["d"].DeepClone() });
}

// A store purchase (its signed JSON: productId, orderId, purchaseState) is valid when it is
// signed, completed (purchaseState 0) and sold in the catalogue under an external price. The reply
// names the game's product ("s"), the store's product ("ex") and the order ("i").
JsonObject Validate(string signedData, string signature)
{
    JsonNode purchase;
    try
    {
        purchase = JsonNode.Parse(signedData);
    }
    catch (JsonException)
    {
        return Error(400, "Purchase data unreadable");
    }
    if (purchase == null || string.IsNullOrEmpty(signature)) return Error(400, "Purchase not signed");
    if (purchase["purchaseState"]?.GetValue<int>() != 0) return Error(400, "Purchase not completed");

    string productId = (string)purchase["productId"];
    foreach (JsonNode product in catalogue["d"].AsArray())
    {
        foreach (JsonNode price in product["pr"].AsArray())
        {
            if ((int)price["ex"] < 1) continue;
            if (price["it"].AsArray().Any(item => (string)item["s"] == productId))
            {
                return Ok(new JsonObject { ["s"] = (string)product["s"], ["ex"] = productId, ["i"] = (string)purchase["orderId"] });
            }
        }
    }
    return Error(404, "Product not sold: " + productId);
}

// "d" is the account's progress record, or an empty array when it has none; "i" the account.
JsonObject GetProgress(string token)
{
    if (string.IsNullOrEmpty(token)) return Error(401, "No account");
    int id = Account(token);
    JsonNode stored;
    return Ok(new JsonObject { ["i"] = id, ["d"] = progress.TryGetValue(id, out stored) ? stored.DeepClone() : new JsonArray() });
}

JsonObject SetProgress(string token, string data)
{
    if (string.IsNullOrEmpty(token)) return Error(401, "No account");
    JsonNode record;
    try
    {
        record = JsonNode.Parse(data);
    }
    catch (JsonException)
    {
        return Error(400, "Progress unreadable");
    }
    if (!(record is JsonObject)) return Error(400, "Progress unreadable");
    int id = Account(token);
    progress[id] = record;
    return Ok(new JsonObject { ["i"] = id });
}

int Account(string token)
{
    int id;
    if (!accounts.TryGetValue(token, out id))
    {
        id = accounts.Count + 1;
        accounts[token] = id;
    }
    return id;
}

JsonObject Ok(JsonObject reply)
{
    return Code(200, reply);
}

JsonObject Code(int code, JsonObject reply)
{
    reply["c"] = code;
    return reply;
}

JsonObject Error(int code, string message)
{
    return new JsonObject { ["c"] = code, ["m"] = message };
}
