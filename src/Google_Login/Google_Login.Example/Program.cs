/*
 * Prints the Google sign-in address that Google_Auth builds.
 */
using System;

namespace Google_Login {
	class Program {
		static void Main() {
			Console.WriteLine(new Google_Auth().Google_Uri());
		}
	}
}
