/*
 * Runs the Twitter PIN dialog. RequestPin catches the Console.Error output while it asks for a
 * token and pulls the issued PIN out of it. EnterPin then types a PIN and confirms, and each test
 * checks which sysInfo credentials are filled or left empty.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class TwitterTests : HostTest
{
	/// <summary>Opens the dialog, asks for a token and returns the PIN the service wrote to the log.</summary>
	string RequestPin(bool okFirst = false)
	{
		TextWriter err = Console.Error;
		StringWriter log = new StringWriter();
		// The redirect is undone in the finally even if a click throws.
		Console.SetError(log);
		try
		{
			Start("GM_TWITTERDLG");
			Assert.Equal("", H.Find("EDIT_PIN").Info.Text);
			if (okFirst) H.Click("Btn_OK");
			H.Click("DLG_ACOUNT");
			H.Wait(0.5f);
		}
		finally { Console.SetError(err); }
		// Yields an empty string when no "PIN: " line was written.
		return Regex.Match(log.ToString(), @"PIN: (\d+)").Groups[1].Value;
	}

	void EnterPin(string pin)
	{
		H.Click("EDIT_PIN");
		H.Type(pin);
		H.Click("Btn_OK");
		H.Wait(0.5f);
	}

	[Fact]
	public void IssuedPinStoresCredentials()
	{
		EnterPin(RequestPin());
		Assert.NotEmpty(H.Game.sysInfo.twUserId);
		Assert.NotEmpty(H.Game.sysInfo.twScreenName);
		Assert.NotEmpty(H.Game.sysInfo.twToken);
		Assert.NotEmpty(H.Game.sysInfo.twTokenSecret);
	}

	[Fact]
	public void OkBeforeRequestDoesNothingAndTheDialogGoesOn()
	{
		string pin = RequestPin(true);
		Assert.Empty(UnityEngine.Engine.Errors);
		Assert.Equal("", H.Game.sysInfo.twToken);
		EnterPin(pin);
		Assert.NotEmpty(H.Game.sysInfo.twToken);
	}

	[Fact]
	public void WrongPinStoresNothing()
	{
		string pin = RequestPin();
		// Picks whichever of the two fixed PINs differs from the issued one, so the entry is
		// always wrong.
		EnterPin(pin == "1234567" ? "7654321" : "1234567");
		Assert.Equal("", H.Game.sysInfo.twToken);
		Assert.Equal("", H.Game.sysInfo.twUserId);
	}
}
