/*
 * Overrides supply the gift sending path, its fixed protocol name and POST, with the friends' ids, the
 * ask flag and the gift content carried as fields.
 */
using System.Collections.Generic;

[System.Serializable]
public class C2SSendGifts : C2SBaseProtocol
{
	private readonly string protocol = "/gift/send";
	private readonly string protocolName = "SendGifts";
	public List<string> targets;
	public bool ask;
	public SendGiftData content;
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SSendGifts(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
	
	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}
}
