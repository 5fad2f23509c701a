// Stand-in of the GraphBuilder agent: hands the DOT text to Graphviz's dot and answers the PNG in Base64.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace ServerStub
{
	public partial class GraphBuilder : Agent
	{
		// "graph graphname {...}" (plain DOT text, not JSON) -> the Base64 of the PNG that "dot -Tpng" draws, as plain text.
		public string getPngFromDot(Job job)
		{
			ProcessStartInfo start = new ProcessStartInfo("dot", "-Tpng")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			using (Process dot = Process.Start(start))
			{
				MemoryStream png = new MemoryStream();
				Task copy = dot.StandardOutput.BaseStream.CopyToAsync(png);
				Task<string> errors = dot.StandardError.ReadToEndAsync();
				byte[] input = new UTF8Encoding(false).GetBytes(job.Input);
				dot.StandardInput.BaseStream.Write(input, 0, input.Length);
				dot.StandardInput.Close();
				if (!dot.WaitForExit(30000))
				{
					dot.Kill();
					throw new JobError("dot did not finish");
				}
				copy.Wait();
				if (dot.ExitCode != 0)
					throw new JobError("dot: " + errors.Result.Trim());
				return Convert.ToBase64String(png.ToArray());
			}
		}
	}
}
