using System.Text;
using System.Security.Cryptography;

public static class Utils {
	/// <summary>
	/// The MD5 of the UTF-8 text as 32 lowercase hex digits: the same text gives the same name on
	/// every run and machine.
	/// </summary>
	public static string ToHash(string s) {
		using (MD5 md5 = MD5.Create()) {
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
