// Stand-in for SharpAdbClient's IShellOutputReceiver and ConsoleOutputReceiver: what takes the output lines of
// a shell command run on the device.
using System.Text;

namespace SharpAdbClient
{
    /// <summary>Takes the output of a shell command, line by line.</summary>
    public interface IShellOutputReceiver
    {
        bool ParsesErrors { get; }

        void AddOutput(string line);

        void Flush();
    }

    /// <summary>Collects the output of a shell command; ToString gives it.</summary>
    public class ConsoleOutputReceiver : IShellOutputReceiver
    {
        private readonly StringBuilder output = new StringBuilder();

        public bool ParsesErrors
        {
            get { return false; }
        }

        public void AddOutput(string line)
        {
            output.AppendLine(line);
        }

        public void Flush()
        {
        }

        public override string ToString()
        {
            return output.ToString();
        }
    }
}
