using CommandLine.Utility;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    /// <summary>011: the client's command-line options.</summary>
    public class ClientArgumentsTests
    {
        [Fact]
        public void Options_InEveryForm_FirstValueWins_FlagsWithoutValueAreTrue()
        {
            var args = new ZalvaVikArguments(new[]
            {
                "-AutoStartAppId", "db1", "--AllowMultipleClients", "/AuthLogin:\"ivan\"", "-AuthPassword=p:w",
                "/autostartappid=db2", "-NotTopMost"
            });

            Assert.Equal("db1", args.AutoStartAppId);
            Assert.True(args.AllowMultipleClients);
            Assert.Equal("ivan", args.AuthLogin);
            Assert.Equal("p:w", args.AuthPassword);
            Assert.True(args.NotTopMost);
            Assert.False(args.RandomDeviceId);
            Assert.Equal("", args.WorkingDocumentsFolder);
            // a value after its switch is taken whole, a drive path too
            Assert.Equal(@"C:\Docs\In", new ZalvaVikArguments(new[] { "-WorkingDocumentsFolder", @"C:\Docs\In" }).WorkingDocumentsFolder);
        }
    }
}
