// Stand-in for the vendor cloud that the home server talks to. Start:
//   cd stubs/cloud && dotnet run -- --urls http://127.0.0.1:5200
// and set the program's config 12 (CloudServer) to ws://127.0.0.1:5200/.
namespace CloudStub;

internal static class Program
{
    static void Main(string[] args) => CloudStubApp.Create(args).Run();
}
