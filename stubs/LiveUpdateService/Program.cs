// Stand-in for the maker's SOAP update service, which can't be had here: it serves the update held in the
// folder named first on the command line (version.txt and the one .zip there), read anew on each call.
// Listens on http://127.0.0.1:5080/LiveUpdateService.asmx unless --urls says otherwise.
using System.ServiceModel;
using System.Xml.Serialization;
using SoapCore;

var builder = WebApplication.CreateBuilder(args[1..]);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Services.AddSoapCore();
builder.Services.AddSingleton(new LiveUpdateService(args[0]));
var app = builder.Build();
((IApplicationBuilder)app).UseSoapEndpoint<LiveUpdateService>("/LiveUpdateService.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Run();

[ServiceContract(Namespace = "http://tempuri.org/")]
public class LiveUpdateService(string folder)
{
    const int BlockSize = 64 * 1024;

    string ZipPath => Directory.GetFiles(folder, "*.zip").Single();

    [OperationContract(Action = "http://tempuri.org/GetCurrentVersion")]
    public string GetCurrentVersion() => File.ReadAllText(Path.Combine(folder, "version.txt")).Trim();

    [OperationContract(Action = "http://tempuri.org/GetUpdateFileInfo")]
    public UpdateFileInfo GetUpdateFileInfo()
    {
        var zip = new FileInfo(ZipPath);
        return new() { FileName = zip.Name, FileLength = zip.Length };
    }

    [OperationContract(Action = "http://tempuri.org/GetUpdateFileBlock")]
    public byte[] GetUpdateFileBlock(long offset)
    {
        Console.WriteLine($"GetUpdateFileBlock({offset})");
        using var stream = File.OpenRead(ZipPath);
        stream.Position = Math.Min(offset, stream.Length);
        var block = new byte[Math.Min(BlockSize, stream.Length - stream.Position)];
        stream.ReadExactly(block);
        return block;
    }
}

[XmlType(Namespace = "http://tempuri.org/")]
public class UpdateFileInfo
{
    public string FileName { get; set; } = "";
    public long FileLength { get; set; }
}
