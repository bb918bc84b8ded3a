/*
 * Runs the host on the console, starting in the mode named by the first argument.
 */
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		new Host(args.Length > 0 ? args[0] : "GM_LOGO").Run(Console.In, Console.Out);
	}
}
