/*
 * Builds a Google sign-in address whose redirect targets a local web server on a port read from
 * the 32-bit LocalMachine registry view, and keeps helpers that maintain multi-string lists under
 * one LocalMachine key. Google_Uri sets a fresh random State on each call, then gets the port from
 * Get_Web_Port, which writes the default when the value is absent. Remove_OEM_Key rebuilds a list
 * by calling Set_OEM_Key for each kept entry.
 */
using System;
using Microsoft.Win32;
using System.Web; 

namespace Google_Login {
	public class Google_Auth {
		
		// The anti-forgery state of the last address built; the login callback compares it with the state it receives.
		public string State { get; private set; }

		public string Google_Uri() {
        
			byte[] State_bytes = new byte[16];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(State_bytes);
			// 16 random bytes become 32 uppercase hex characters once the dashes are removed.
			State = BitConverter.ToString(State_bytes).Replace("-", "");

			// Falls back to 8000 when the value is absent or any registry error occurs.
			string Web_port_num = Get_Web_Port("SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\CloudStation_Server\\HOMECLOUD", "Web_Port", "8000"); 
	        
			string GoogleURI = "https://accounts.google.com/o/oauth2/auth?scope={0}&state={1}&redirect_uri={2}&response_type=code&client_id={3}&approval_prompt=force";

			GoogleURI = String.Format( GoogleURI, 
										System.Web.HttpUtility.UrlEncode("openid email"), 

										State, 
										System.Web.HttpUtility.UrlEncode( "http://127.0.0.1:" + Web_port_num + "/Login.xml?Type=Google&FromDev=Google_PC" +  System.Environment.MachineName ) ,

										System.Web.HttpUtility.UrlEncode("YOUR_CLIENT_ID.apps.googleusercontent.com") );
								
	        
			return GoogleURI;
		}
	
		//Registry
		private void Set_OEM_Key(string Program_name, string Key_name)
		{
			RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\CloudStation_Server\\HOMECLOUD", RegistryKeyPermissionCheck.ReadWriteSubTree);

			String[] Value_Data;

			if (rk.GetValue(Key_name) != null)
			{  
				Value_Data = (String[])rk.GetValue(Key_name);

				// Skips names already present, so repeated calls add no duplicates.
				if (Array.IndexOf(Value_Data, Program_name) == -1)
				{
					Array.Resize(ref Value_Data, Value_Data.Length + 1);

					Value_Data[Value_Data.Length - 1] = Program_name;
				}
			}
			else
			{
				Value_Data = new String[1];

				Value_Data[0] = Program_name;
			}

			rk.SetValue(Key_name, Value_Data, RegistryValueKind.MultiString); 
			      
			rk.Close();
		}

		private void Remove_OEM_Key(string Program_name, string Key_name)
		{
			RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\CloudStation_Server\\HOMECLOUD");

			String[] Value_Data;

			if (rk.GetValue(Key_name) != null)
			{
				Value_Data = (String[])rk.GetValue(Key_name);

				// Deleting first lets Set_OEM_Key rebuild from empty; entries containing
				// Program_name as a substring are dropped, so removing App also drops MyApp.
				rk.DeleteValue(Key_name);

				foreach (string dev in Value_Data)
				{
					if (dev.IndexOf(Program_name) == -1)
					{
						Set_OEM_Key(dev, Key_name);
					}
				}
			}
			else
			{
				Value_Data = new String[1];
				Value_Data[0] = "N/A";
			}

			rk.Close();
		}

		private String[] Get_OEM_Key(string Key_name)
		{ 
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\CloudStation_Server\\HOMECLOUD") ?? Registry.LocalMachine.CreateSubKey("SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\CloudStation_Server\\HOMECLOUD");

			String[] Value_Data;
		
			if (rk.GetValue(Key_name) != null)
			{
				Value_Data = (String[])rk.GetValue(Key_name);
			}
			else
			{
				// A missing value yields a one-element array holding N/A.
				Value_Data = new String[1];
				Value_Data[0] = "N/A";
			}

			rk.Close();

			return Value_Data;
		}

		public string Get_Web_Port(String Reg_Key_name, String Key_name, string Def_Port_value)
		{
			string Web_Port = Def_Port_value;

			try
			{
				RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

				RegistryKey rk = localKey.OpenSubKey(Reg_Key_name);

				if (rk == null || rk.GetValue(Key_name) == null)
				{
					// OpenSubKey opened the key read-only, so it is reopened writable for the
					// SetValue below.
					rk = localKey.CreateSubKey(Reg_Key_name, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				  
				if (rk != null)
				{
				  
					// If the stored value is not a string, the cast throws and the default is
					// returned.
					Web_Port   =  (string)rk.GetValue(Key_name, null);
				
					if (Web_Port == null)
					{
						rk.SetValue(Key_name, Def_Port_value);
						Web_Port = Def_Port_value; 
					}

				}
			 }
			 catch (Exception)
			 {
			 }

			return Web_Port ;   
		}
	}
}
