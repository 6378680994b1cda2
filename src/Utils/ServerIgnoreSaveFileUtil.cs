/*
 * Implements ISaveFileUtil without JS interop; saving completes immediately and writes nothing.
 */
namespace QuaroZo.Client.Utils;

using System.Threading.Tasks;

public class ServerIgnoreSaveFileUtil : ISaveFileUtil
{
    Task ISaveFileUtil.SaveFile(string fileName, string content)
    {
        return Task.CompletedTask;
    }
}
