/*
 * Overrides supply the purchase verify-and-fulfil path, its fixed protocol name and POST, with the
 * store's payment ids, receipt and signature carried as fields.
 */
[System.Serializable]
public class C2SVerifyFulfilled : C2SBaseProtocol
{
	private readonly string protocol = "/payment/verifyandfulfill";
	private readonly string protocolName = "VerifyFulfilled";
	public int shopType;
	public int platform;
	public string transactionId;
	public string productId;
	public string receipt;
	public string signature;
	public int levelid;
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SVerifyFulfilled(){}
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
