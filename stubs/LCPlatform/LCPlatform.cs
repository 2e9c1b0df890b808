// Stand-in for the LC platform SDK (sign-in, store products, billing): sign-in succeeds with a player id stable for this machine (with GAME_NO_ACCOUNT set, a device with no signed-in account: only the guest sign-in succeeds); a purchase answers unpaid (cancelled) unless a test sets TestPurchaseReceipt; answers on the frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class LCPlatform
{
	public static readonly LCPlatform instance = new LCPlatform();

	// a test's own hook: when set, BuyProduct answers paid with this receipt
	public static string TestPurchaseReceipt;

	public Action InitCallback;
	public Action<long> LoginSuccess;
	public Action<string> LoginFailed;
	public Action<string> LoginError;
	public Action LogoutSuccess;
	public Action BuyProductCancel;
	public Action<string> BuyProductFailed;
	public Action<string> BuyProductSuccess;

	readonly List<string> m_products = new List<string>();
	string m_platform;
	long m_pid;
	long m_signInTime;
	long m_userId;

	public void AddProduct(string productId) { if (!m_products.Contains(productId)) m_products.Add(productId); }

	public void Init(string appId, bool debug) { Engine.Post(() => InitCallback?.Invoke()); }

	public void SignIn()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_NO_ACCOUNT"))) SignInAs("google");
		else Engine.Post(() => LoginFailed?.Invoke("4"));	// SIGN_IN_REQUIRED: no account on the device
	}

	public void SignInForGuest() { SignInAs("guest"); }

	void SignInAs(string platform)
	{
		using (var sha = SHA256.Create())
		{
			byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(platform + ":" + SystemInfo.deviceUniqueIdentifier));
			m_pid = BitConverter.ToInt64(h, 0) & 0x7FFFFFFFFFFFL;
		}
		m_platform = platform;
		m_signInTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		long pid = m_pid;
		Engine.Post(() => LoginSuccess?.Invoke(pid));
	}

	public void SignOut()
	{
		m_platform = null;
		m_pid = 0;
		Engine.Post(() => LogoutSuccess?.Invoke());
	}

	public string GetPlayer()
	{
		if (m_platform == null) return string.Empty;
		return JsonConvert.SerializeObject(new
		{
			aid = m_pid,
			pid = m_pid,
			user_id = m_userId,
			platform = m_platform,
			Locale = CultureInfo.CurrentCulture.Name,
			picture = string.Empty,
			app_permission = 0,
			permission = 0,
			register_time = m_signInTime,
			last_update_time = m_signInTime,
			name = m_platform == "guest" ? "Guest" + (m_pid % 100000) : Environment.UserName,
			is_pay = false,
		});
	}

	// a registered product as the store lists it; empty for an unknown one
	public string GetProduct(string productId)
	{
		if (!m_products.Contains(productId)) return string.Empty;
		return JsonConvert.SerializeObject(new
		{
			sku = productId,
			title = productId,
			description = productId,
			type = "inapp",
			price = "$0.99",
			priceAmountMicros = 990000L,
			priceCurrencyCode = "USD",
		});
	}

	public void BuyProduct(string productId)
	{
		string receipt = TestPurchaseReceipt;
		Engine.Post(() =>
		{
			if (!m_products.Contains(productId) || m_platform == null) BuyProductFailed?.Invoke(productId);
			else if (receipt != null) BuyProductSuccess?.Invoke(receipt);
			else BuyProductCancel?.Invoke();
		});
	}

	public long GetUserId() { return m_userId; }

	public void SetUserId(long userId) { m_userId = userId; }

	public void ToastShow(string message) { Console.WriteLine("[toast] " + message); }
}
