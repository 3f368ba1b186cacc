/*
 * Fetches a challenge token from user/challenge_token and derives a response string from it.
 * process stores the token in Challenge, so GetResponse is only usable after that. GetResponse
 * Base64-decodes the challenge, hashes it with HMAC-SHA256 under a key decrypted from V2SecretKey,
 * and Base64-encodes the hex digest. Base64Str does the conversions between text and Base64 in a
 * named encoding.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using AvoEx;
/// <summary>
/// クラス Base64Str 
/// </summary>
public class Base64Str
{
	Encoding enc;
	//=============================================================
	// コンストラクタ
	//
	//引数:
	//	encStr 文字コード */
	//	ex)
	//	"UTF-8"
	//	"shift_jis"
	//=============================================================
	public Base64Str(string encStr)
	{
		// Encoding.GetEncoding throws for an encoding name it does not recognize.
		enc = Encoding.GetEncoding(encStr);
	}

	/** BASE64エンコード */
	public string Encode(string str)
	{
		return Convert.ToBase64String(enc.GetBytes(str));
	}

	/** BASE64デコード */
	public string Decode(string str)
	{
		return enc.GetString(Convert.FromBase64String(str));
	}
}

public class APIGetChallengeToken : APIBase
{
	public static string Challenge { get; private set; }

	public APIGetChallengeToken()
		: base()
	{
	}

	public static string GetResponse(string iPrefix)
	{
		Base64Str Base64 = new Base64Str("UTF-8");

		// The HMAC key is the UTF-8 bytes of this decrypted string.
		string v2secret = AesEncryptor.DecryptString(V2SecretKey);

		HMACSHA256 sha256 = new HMACSHA256(Encoding.UTF8.GetBytes(v2secret));
		// The hashed input is the UTF-8 bytes of the decoded challenge text. If Challenge is still
		// null, Convert.FromBase64String throws here.
		byte[] bs = sha256.ComputeHash(Encoding.UTF8.GetBytes(Base64.Decode(Challenge)));
		// BitConverter gives uppercase pairs such as "0A-1B". Removing the dashes gives "0A1B",
		// and that 64-character hex text is then Base64-encoded.
		string val = Base64.Encode(BitConverter.ToString(bs).Replace("-", string.Empty));
		return val;
	}

	protected override bool SetSessionKey { get { return false; } }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/challenge_token");
	}

	public static APIGetChallengeToken Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIGetChallengeToken>(iHandler);
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		// Overwrites Challenge on every successful process, so GetResponse always uses the latest
		// token.
		Challenge = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["ChallengeTokenResponse"]["token"]).GetString();
	}
}
