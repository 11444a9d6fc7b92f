/*
 * Reads the strMessage entry from the resource base name passed in, found in this assembly.
 */
using System.Resources;

public class ResourceMessages
{
    public static string GetString(string keyName)
    {
        ResourceManager manager = new ResourceManager(keyName, typeof(ResourceMessages).Assembly);
        return manager.GetString("strMessage");
    }
}
