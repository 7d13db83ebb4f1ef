/*
 * Checks with xUnit how Google_Auth builds its Google sign-in address and reads the web port from
 * the registry. Registry keys persist across all tests in this class, so each Get_Web_Port test
 * uses its own key name. The address test seeds Web_Port in the key whose value the expected
 * address carries.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Google_Login {
	public class Google_Auth_Tests {
		const string Reg_Key_name = "SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\CloudStation_Server\\HOMECLOUD";

		// A fresh registry folder before the first registry access, so the machine's registry stays as it was.
		static Google_Auth_Tests() {
			string Reg_Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Reg_Path);
		}

		/// <summary>
		/// Opens the key, creating it if absent, so tests can seed values or read back what
		/// Get_Web_Port wrote.
		/// </summary>
		static RegistryKey Open_Key(string Key_name) {
			return Registry.LocalMachine.CreateSubKey(Key_name);
		}

		[Fact]
		public void Google_Uri_Uses_Stored_Web_Port() {
			Open_Key(Reg_Key_name).SetValue("Web_Port", "8123");
			Google_Auth Auth = new Google_Auth();
			string Uri = Auth.Google_Uri();

			Assert.Equal("https://accounts.google.com/o/oauth2/auth?scope=openid+email&state=" + Auth.State + "&redirect_uri=http%3a%2f%2f127.0.0.1%3a8123%2fLogin.xml%3fType%3dGoogle%26FromDev%3dGoogle_PC"
				+ Environment.MachineName
				+ "&response_type=code&client_id=YOUR_CLIENT_ID.apps.googleusercontent.com&approval_prompt=force",
				Uri);

			// Each address gets its own unguessable state.
			string First_State = Auth.State;
			Auth.Google_Uri();
			Assert.Equal(32, First_State.Length);
			Assert.NotEqual(First_State, Auth.State);
		}

		[Fact]
		public void Get_Web_Port_Writes_Default_When_Missing_And_Keeps_Stored_Value() {
			Google_Auth Auth = new Google_Auth();

			// With the key and value missing, the default is returned and also stored, so the
			// later call with 9000 still yields the stored 8000.
			Assert.Equal("8000", Auth.Get_Web_Port("SOFTWARE\\Test_Missing", "Web_Port", "8000"));
			Assert.Equal("8000", Open_Key("SOFTWARE\\Test_Missing").GetValue("Web_Port"));
			Assert.Equal("8000", Auth.Get_Web_Port("SOFTWARE\\Test_Missing", "Web_Port", "9000"));
			Assert.Equal("8000", Open_Key("SOFTWARE\\Test_Missing").GetValue("Web_Port"));

			// A key that exists but lacks the value behaves like a missing one.
			Open_Key("SOFTWARE\\Test_Empty");
			Assert.Equal("8000", Auth.Get_Web_Port("SOFTWARE\\Test_Empty", "Web_Port", "8000"));
			Assert.Equal("8000", Open_Key("SOFTWARE\\Test_Empty").GetValue("Web_Port"));
		}

		[Fact]
		public void Get_Web_Port_Returns_Default_For_Value_Not_A_String() {
			// The DWord holds 8123, yet the default comes back, so only string values count as a
			// stored port.
			Open_Key("SOFTWARE\\Test_Dword").SetValue("Web_Port", 8123, RegistryValueKind.DWord);

			Assert.Equal("8000", new Google_Auth().Get_Web_Port("SOFTWARE\\Test_Dword", "Web_Port", "8000"));
		}
	}
}
