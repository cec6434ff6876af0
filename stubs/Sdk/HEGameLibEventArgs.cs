// Stand-in for the publisher's HE game library: the arguments of its events (HEGameLibEventHandle is in src).
public class HEGameLibEventArgs : System.EventArgs
{
	public string Message { get; set; }

	public HEGameLibEventArgs(string message)
	{
		Message = message;
	}
}
