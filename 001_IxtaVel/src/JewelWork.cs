using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

public static class JewelWork
{
	private const string PURCHASEINFO = "JewelPurchaseInfo"; // 保存路徑：AbsPath/JewelPurchaseInfo
	private const string BILLINGINFO  = "JewelBillingInfo";  // 保存路徑：AbsPath/JewelBillingInfo
	private const string APPLERESTORE = "AppleRestore";      // アプリ内クォート復元のためのFILE
	/// <summary>
	/// Files written with this key can only be read back with the same key, so changing it makes
	/// existing saved receipts unreadable.
	/// </summary>
	private const string CRYPTKEY = "CRYPT_KEY_PLACEHOLDER"; // 注意！檔案保存密鑰(請勿更改任何字元)
	
	private static Dictionary<uint, IxtaVel.JewelShopProductData> m_dicProducts = null;
	
	/// <summary>
	/// Rebuilds the catalogue from scratch each call. A null list leaves it empty, and a repeated
	/// id keeps only its first entry.
	/// </summary>
	public static void SetProductList( IxtaVel.JewelShopProductList productList ){
		if ( m_dicProducts == null ) {
			m_dicProducts = new Dictionary<uint, IxtaVel.JewelShopProductData>();
		} else {
			m_dicProducts.Clear();
		}
		if (productList != null) { // 可以為空
			// total_num is trusted as the element count of list.
			for (int i = 0; i < productList.total_num; i++){
				if ( !m_dicProducts.ContainsKey(productList.list[i].id) ) {
					m_dicProducts.Add(productList.list[i].id, productList.list[i]);
				}
			}
		}
	}
	
	public static IxtaVel.JewelShopProductData GetProduct( uint id ) {
		if ( m_dicProducts == null ) {
			return null;
		}
		
		IxtaVel.JewelShopProductData data;
		if ( m_dicProducts.TryGetValue(id, out data) ) {
			return data;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Returns null rather than an empty array when there are no products. Order follows dictionary
	/// enumeration, not server order.
	/// </summary>
	public static IxtaVel.JewelShopProductData[] GetProductList(){
		if ( m_dicProducts == null || m_dicProducts.Count == 0 ){
			return null;
		}
		int index = 0;
		IxtaVel.JewelShopProductData[] list = new IxtaVel.JewelShopProductData[ m_dicProducts.Count ];
		Dictionary<uint, IxtaVel.JewelShopProductData>.ValueCollection vClt = m_dicProducts.Values;
		foreach( IxtaVel.JewelShopProductData productData in vClt ) {
			list[index] = productData;
			index++;
		}
		return list;
	}
	
	public static int GetNum(){
		if ( m_dicProducts == null ){ 
			return 0;
		}
		return m_dicProducts.Count;
	}
	
	public static byte[] LoadPurchaseInfo() 
	{
		return LoadReceiptData( PURCHASEINFO );
	}
	
	public static byte[] LoadBillingInfo() 
	{
		return LoadReceiptData( BILLINGINFO );
	}
	
	public static byte[] LoadAppleRestore() 
	{
		return LoadReceiptData( APPLERESTORE );
	}
	
	private static byte[] LoadReceiptData( string filename ) 
	{
		// Load passes the stored bytes through the same StringCRC.Encrypt call and key used by the
		// Save methods.
		if  ( FileUtil.IsExists( filename ) ) {
			byte[] dataByte = FileUtil.Load( filename );
			if( dataByte != null ){
				// A null result from FileUtil.Load is returned unchanged, as is a missing file.
				StringCRC.Encrypt( ref dataByte, CRYPTKEY);
			}
			return dataByte;
		}
		
		return null;
	}
	
	/// <summary>
	/// Parses the app purchase data pack.
	/// </summary>
	/// <returns>The app purchase data pack.</returns>
	/// <param name="packedData">Packed data.</param>
	public static IxtaVel.PurchaseAppStoreReceiptData ParseAppPurchaseDataPack(byte[] packedData, out uint price)
	{
		// Stays null if any read throws. The exception is logged, not rethrown, so callers must
		// test for null.
		IxtaVel.PurchaseAppStoreReceiptData receiptData = null;
		price = 0;
		// 服务器返回的提单数据解码
		using (MemoryStream ms = new MemoryStream(packedData))
		{
			using (BinaryReader br = new BinaryReader(ms))
			{
				// Fields are read strictly in wire order: 20-byte ticket, 16-byte transaction id,
				// 19-byte date, 4-byte length, receipt, 4-byte price. Reordering any read shifts
				// every later field.
				try
				{
					// BINARY封包的格式，參考服务器端文档
					byte[]      ticket_id        = br.ReadBytes(20);   //票ID：5バイト（Null終端～固定長になった為）+ （ユーザID3バイト＋サイトID2バイト＋ゲームID3バイト＋連番7バイト）- Null終端
					byte[]      transaction_id   = br.ReadBytes(16);   //トランザクションID：16バイト（UUIDバイナリ - ヌル終端なし）
					byte[]      receipt_data_byte = br.ReadBytes(19);
					// The date is kept as raw 19-byte text and never parsed, so its format is not
					// checked here.
					string      transaction_date = Encoding.UTF8.GetString(receipt_data_byte);	  //トランザクション時間：UTC：19バイト（yyyy-MM-dd@hh:mm:ss - ヌル終端なし）
					uint        len              = br.ReadUInt32();									//購入データのLENGTH
					// Lengths arrive in network (big-endian) byte order; without this swap a
					// length of 256 would be read as 65536 on a little-endian device.
					len       = (uint)IPAddress.NetworkToHostOrder((int)len);                       //バイトオーダー的修正
					// ReadBytes returns fewer bytes rather than throwing when the stream is short.
					// A length that turns negative once cast to int makes it throw, and that is
					// caught below.
					byte[]      receipt_data     = br.ReadBytes((int)len);                            //購入データ：strLen バイト（ヌル終端なし）

					// 保存票据数据
					receiptData = new IxtaVel.PurchaseAppStoreReceiptData(ticket_id, transaction_id, transaction_date, receipt_data);
					
					// The receipt object is built before the price is read, so a pack cut off
					// before the price still returns a receipt, with price left at 0.
					price = br.ReadUInt32();
				}catch(Exception e) {
					DebugUtil.LogError("ParseAppPurchaseDataPack Exception : " + e);
				}
			}
		}
		
		return receiptData;
	}
	
	/// <summary>
	/// Parses the kiwi purchase data pack.
	/// </summary>
	/// <returns>The kiwi purchase data pack.</returns>
	/// <param name="packedData">Packed data.</param>
	/// <param name="price">Price.</param>
	public static IxtaVel.PurchaseKiwiStoreReceiptData ParseKiwiPurchaseDataPack( byte[] packedData, out uint price )
	{
		IxtaVel.PurchaseKiwiStoreReceiptData receiptData = null;
		price = 0;
		// 服务器返回的提单数据解码
		using (MemoryStream ms = new MemoryStream(packedData))
		{
			using (BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					// Wire order: 20-byte ticket, 32-byte unique id, 4-byte size, 16-byte receipt,
					// 19-byte expiry text, 4-byte price.
					byte[]		ticket_id  	 = br.ReadBytes(20);   // チケットID 20byte
					byte[]   	unique_id  	 = br.ReadBytes(32);   // 購入情報：32バイト
					uint     	receipt_size = br.ReadUInt32();        // レシート情報のサイズ
					// The size value is byte-swapped and passed on, but the receipt read below is
					// always 16 bytes, whatever this value says.
					receipt_size  	 = (uint)IPAddress.NetworkToHostOrder((int)receipt_size);  //パラメーター
					byte[]      receipt      = br.ReadBytes(16); // レシート情報：16バイト
					byte[]      receipt_data = br.ReadBytes(19);                //トランザクション時間：UTC：19バイト（yyyy-MM-dd@hh:mm:ss - ヌル終端なし）
					string      expire_date  = Encoding.UTF8.GetString( receipt_data );
					receiptData   = new IxtaVel.PurchaseKiwiStoreReceiptData( ticket_id, unique_id, receipt_size, receipt, expire_date );
					
					price = br.ReadUInt32();
				}catch(Exception e) {
					DebugUtil.LogError("ParseKiwiPurchaseDataPack Exception : " + e);
				}
			}
		}
		
		return receiptData;
	}
	
	/// <summary>
	/// Parses the google purchase data pack.
	/// </summary>
	/// <returns>The google purchase data pack.</returns>
	/// <param name="packedData">Packed data.</param>
	/// <param name="price">Price.</param>
	public static IxtaVel.PurchaseGoogleStoreReceiptData ParseGooglePurchaseDataPack( byte[] packedData, out uint price )
	{
		IxtaVel.PurchaseGoogleStoreReceiptData receiptData = null;
		price = 0;
		// 服务器返回的提单数据解码
		using ( MemoryStream ms = new MemoryStream(packedData) )
		{
			using ( BinaryReader br = new BinaryReader(ms) )
			{
				try
				{
					// BINARY封包的格式，參考服务器端文档
					byte[]		ticket_id 	 	 = br.ReadBytes(20);   // チケットID 20byte
					
					// Both lengths come before both blocks: signature length, receipt length,
					// signature, receipt, then price.
					uint		sig_len 	     = br.ReadUInt32();    //バイトオーダー的修正
					sig_len = (uint)IPAddress.NetworkToHostOrder((int)sig_len);
					
				    uint     	receipt_data_len = br.ReadUInt32();    // レシート情報：strLen2 バイト（ヌル終端なし）
					receipt_data_len = (uint)IPAddress.NetworkToHostOrder((int)receipt_data_len);
					
					byte[]		signature 		 = br.ReadBytes((int)sig_len);
					byte[]      receipt_data     = br.ReadBytes((int)receipt_data_len); // レシート情報：strLen2 バイト（ヌル終端なし）
					receiptData   = new IxtaVel.PurchaseGoogleStoreReceiptData( ticket_id, signature, receipt_data );
					
					price = br.ReadUInt32();
					
					DebugUtil.Log("ParseGooglePurchaseDataPack");
					DebugUtil.Log("ticket_id:" + StringUtil.ByteArrayToString(ticket_id));
					DebugUtil.Log("signature:" + StringUtil.ByteArrayToString(signature));
					DebugUtil.Log("receipt:" + StringUtil.ByteArrayToString(receipt_data));
					DebugUtil.Log("price:" + price );
					// This assumes receiptData is non-null, which holds because the constructor
					// call above either succeeded or threw into the catch.
					DebugUtil.Log("data:" + StringUtil.ByteArrayToString(receiptData.getPackData()) );
				}catch(Exception e) {
					DebugUtil.LogError("ParseGooglePurchaseDataPack Exception : " + e.Message);
				}
			}
		}
		
		return receiptData;
	}
	
	/// <summary>
	/// Parses the google store restore data pack.
	/// </summary>
	/// <param name="packedData">Packed data.</param>
	public static void ParseGoogleStoreRestoreDataPack(byte[] packedData, out byte[] signature, out byte[] receipt, out uint price)
	{
		// Outputs are preset so every out parameter has a defined value even when parsing fails
		// part way.
		signature = null;
		receipt = null;
		price = 0;
		
		// 服务器返回的提单数据解码
		using ( MemoryStream ms = new MemoryStream(packedData) )
		{
			using ( BinaryReader br = new BinaryReader(ms) )
			{
				try
				{
					// BINARY封包的格式，參考服务器端文档
					byte[]		ticket_id 	 	 = br.ReadBytes(20);   // チケットID 20byte
					uint		signature_len	 = br.ReadUInt32();
					signature_len = (uint)IPAddress.NetworkToHostOrder((int)signature_len);
				    uint     	receipt_data_len = br.ReadUInt32();    // レシート情報：strLen2 バイト（ヌル終端なし）
					receipt_data_len = (uint)IPAddress.NetworkToHostOrder((int)receipt_data_len);
					signature 		 = br.ReadBytes((int)signature_len);
					receipt    		 = br.ReadBytes((int)receipt_data_len); // レシート情報：strLen2 バイト（ヌル終端なし）
					// Price follows the two variable-length blocks, so it is found only if both
					// lengths were read correctly.
					price = br.ReadUInt32();
				}catch(Exception e) {
					DebugUtil.LogError("ParseGoogleStoreRestoreDataPack Exception : " + e.Message);
				}
			}
		}
	}
	
	/// <summary>
	/// Parses the app store restore data pack.
	/// </summary>
	/// <param name="packedData">Packed data.</param>
	/// <param name="transactionId">Transaction identifier.</param>
	/// <param name="transactionDate">Transaction date.</param>
	/// <param name="receiptData">Receipt data.</param>
	public static void ParseAppStoreRestoreDataPack(byte[] packedData, out byte[] transactionId, out string transactionDate, out byte[] receiptData)
	{
		// This is the same layout as ParseAppPurchaseDataPack but without the trailing price.
		transactionId = null;
		transactionDate = null;
		receiptData = null;
		// 服务器返回的提单数据解码
		using (MemoryStream ms = new MemoryStream(packedData))
		{
			using (BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					// BINARY封包的格式，參考服务器端文档
					byte[]      ticket_id        = br.ReadBytes(20);   //票ID：5バイト（Null終端～固定長になった為）+ （ユーザID3バイト＋サイトID2バイト＋ゲームID3バイト＋連番7バイト）- Null終端
					transactionId   = br.ReadBytes(16);   //トランザクションID：16バイト（UUIDバイナリ - ヌル終端なし）
					byte[]      receipt_data_byte = br.ReadBytes(19);
					transactionDate = Encoding.UTF8.GetString(receipt_data_byte);	  //トランザクション時間：UTC：19バイト（yyyy-MM-dd@hh:mm:ss - ヌル終端なし）
					uint        len              = br.ReadUInt32();									//購入データのLENGTH
					len       = (uint)IPAddress.NetworkToHostOrder((int)len);                       //バイトオーダー的修正
					receiptData     = br.ReadBytes((int)len);                            //購入データ：strLen バイト（ヌル終端なし）

				}catch(Exception e) {
					DebugUtil.LogError("ParseAppPurchaseRestoreDataPack Exception : " + e);
				}
			}
		}
	}
	
	/// <summary>
	/// Exists the app purchase info.
	/// 保留存在App Store购买票据信息
	/// </summary>
	/// <returns><c>true</c>, if app purchase info was existsed, <c>false</c> otherwise.</returns>
	public static bool ExistsAppPurchaseInfo() 
	{
		// A zero-length file counts as absent, the same as no file at all.
		if( FileUtil.Length(PURCHASEINFO) > 0 )  return true; // true:存在
		else                                     return false;
	}
	
	/// <summary>
	/// Saves the purchase info.
	/// 保留App Store购买票据信息
	/// </summary>
	/// <returns><c>true</c>, if app purchase info was saved, <c>false</c> otherwise.</returns>
	/// <param name="receiptData">Receipt data.</param>
	public static bool SaveAppPurchaseInfo(IxtaVel.PurchaseAppStoreReceiptData receiptData, uint price) 
	{
		// Saved layout is pack data followed by 4 price bytes, so a reader must strip the last 4
		// bytes to recover the receipt.
		byte[] data = receiptData.getPackData();
		
		//将价格放到末尾作为信息保存
		byte[] dataPrice = BitConverter.GetBytes(price);
		byte[] tmp = new byte[data.Length + dataPrice.Length];
		Buffer.BlockCopy(data, 0, tmp, 0, data.Length);  //票据信息
		Buffer.BlockCopy(dataPrice, 0, tmp, data.Length, dataPrice.Length);    //价格信息
		
		data = tmp;
		
		StringCRC.Encrypt(ref data, CRYPTKEY);
		// The App Store and Kiwi saves both write to PURCHASEINFO, so only one of those pending
		// purchases is kept at a time.
		return FileUtil.Save(PURCHASEINFO, data, true) == 0 ? true : false;   // true:保存成功
	}
	
	/// <summary>
	/// Saves the kiwi purchase info.
	/// </summary>
	/// <returns><c>true</c>, if kiwi purchase info was saved, <c>false</c> otherwise.</returns>
	/// <param name="receiptData">Receipt data.</param>
	/// <param name="price">Price.</param>
	public static bool SaveKiwiPurchaseInfo(IxtaVel.PurchaseKiwiStoreReceiptData receiptData, uint price) 
	{
		byte[] data = receiptData.getPackData();
		//将价格放到末尾作为信息保存
		byte[] dataPrice = BitConverter.GetBytes( price );
		byte[] tmp = new byte[data.Length + dataPrice.Length];
		Buffer.BlockCopy(data, 0, tmp, 0, data.Length); //票据信息
		Buffer.BlockCopy(dataPrice, 0, tmp, data.Length, dataPrice.Length);   //价格信息
		
		data = tmp;
		
		StringCRC.Encrypt(ref data, CRYPTKEY);
		return FileUtil.Save(PURCHASEINFO, data, true) == 0 ? true : false;   // true:保存成功
	}
	
	/// <summary>
	/// Saves the google purchase info.
	/// </summary>
	/// <returns><c>true</c>, if google purchase info was saved, <c>false</c> otherwise.</returns>
	/// <param name="receiptData">Receipt data.</param>
	/// <param name="price">Price.</param>
	public static bool SaveGooglePurchaseInfo(IxtaVel.PurchaseGoogleStoreReceiptData receiptData, uint price)
	{
		byte[] data = receiptData.getPackData();
		//将价格放到末尾作为信息保存
		byte[] dataPrice = BitConverter.GetBytes( price );
		byte[] tmp = new byte[data.Length + dataPrice.Length];
		Buffer.BlockCopy(data, 0, tmp, 0, data.Length); //票据信息
		Buffer.BlockCopy(dataPrice, 0, tmp, data.Length, dataPrice.Length);   //价格信息
		
		data = tmp;
		
		StringCRC.Encrypt(ref data, CRYPTKEY);
		// Google purchases use their own BILLINGINFO file.
		return FileUtil.Save(BILLINGINFO, data, true) == 0 ? true : false;   // true:保存成功
	}
	
	/// <summary>
	/// Exists the google purchase info.
	/// </summary>
	/// <returns><c>true</c>, if google purchase info was existsed, <c>false</c> otherwise.</returns>
	public static bool ExistsGooglePurchaseInfo()
	{
		if( FileUtil.Length(BILLINGINFO) > 0 )  return true; // true:存在
		else                                     	return false;
	}
	
	/// <summary>
	/// Exists the app purchase restore.
	/// </summary>
	/// <returns><c>true</c>, if App purchase data was existsed, <c>false</c> otherwise.</returns>
	public static bool ExistsAppPurchaseRestore()
	{
		if( FileUtil.Length(APPLERESTORE) > 0 )  return true; // true:存在
		else                                     return false;
	}
	
	/// <summary>
	/// Saves the app purchase restore data.
	/// </summary>
	/// <returns><c>true</c>, if app purchase data was saved, <c>false</c> otherwise.</returns>
	/// <param name="receiptData">Receipt data.</param>
	public static bool SaveAppPurchaseRestoreData(IxtaVel.PurchaseAppStoreReceiptData receiptData)
	{
		// Restore data is saved without a trailing price, unlike the purchase saves.
		byte[] data = receiptData.getPackData();
		StringCRC.Encrypt(ref data, CRYPTKEY);
		return FileUtil.Save(APPLERESTORE, data, true) == 0 ? true : false;   // true:保存成功
	}

	/// <summary>
	/// Removes the purchase info.
	/// 消除App Store购买票据信息
	/// </summary>
	public static void RemovePurchaseInfo() 
	{
		FileUtil.Delete(PURCHASEINFO);
	}
	
	/// <summary>
	/// Removes the billing info.
	/// 消除Google Play购买票据信息
	/// </summary>
	public static void RemoveBillingInfo() 
	{
		FileUtil.Delete(BILLINGINFO);
	}
	
	/// <summary>
	/// Removes the app purchase restore.
	/// 消除アプリ内クォート復元のためのファイル
	/// </summary>
	public static void RemoveAppPurchaseRestore()
	{
		FileUtil.Delete(APPLERESTORE);
	}
}
