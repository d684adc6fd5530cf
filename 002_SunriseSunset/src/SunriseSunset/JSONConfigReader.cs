using System.Text.Json;

namespace SunriseSunset;

public class JSONConfigReader
{
    private string filePath = "conf.json";

    public void SetFilePath(string path) => filePath = path;

    public Dictionary<string, JsonElement> Read()
    {
        // A relative path resolves against the current working folder.
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath))!;
    }
}
