/*
 * Plain holder for game settings read from the server: maintenance and update flags with their
 * messages, version strings, feature show-flags, bulletin text and the login server list. The
 * constructor leaves every text field non-null, so readers can compare strings without checking
 * for null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The flags are kept as strings, so callers compare them as text rather than as booleans.
/// </summary>
public class SopGameData{			
	public string IsMaintain;
	public string MessageMaintaining;
	public string IsUpdate;
	public string UrlUpdate;
	public string Version;
	public string VersionPrompt;
	public string SizeClient;
	public string ContentUpdate;
	public string CashShowFlag;
	public string RateShowFlag;
	public string OfferShowFlag;
	public string VideoOfferShowFlag;
	public string LinkShowFlag;
	public string BulletinContent;

	public List<SopLoginServerData> pLoginServerList;
	public SopGameData()
	{
		IsMaintain = string.Empty;
		MessageMaintaining = string.Empty;
		IsUpdate = string.Empty;
		UrlUpdate = string.Empty;
		// Both version fields start at "1.0.0", while every other text field starts empty.
		Version = "1.0.0";
		VersionPrompt = "1.0.0";
		SizeClient = string.Empty;
		ContentUpdate = string.Empty;
		CashShowFlag = string.Empty;
		RateShowFlag = string.Empty;
		OfferShowFlag = string.Empty;
		VideoOfferShowFlag = string.Empty;
		LinkShowFlag = string.Empty;
		BulletinContent = string.Empty;
		// The list starts empty but non-null, so readers can iterate it without a null check.
		pLoginServerList = new List<SopLoginServerData>();
	}
}
