using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using Thrift.Protocol;

//
// 网络通信管理
//

class NetConnect
{
	/// <summary>
	/// Stored in mLastError by the failure paths and exposed through LastError.
	/// </summary>
	public enum ErrorType
	{
		None = 0,
		DNSResolveFail,
		DNSResolveTimeout,
		SocketConnectFail,
		SocketConnectTimeout,
		ResponsePacketError,
		ResponsePacketTimeout,
		ReconnectRefuse,
		TargetDisconnected,
		PackCRCError,
		/// <summary>
		/// The explicit 10 is the same value the member would get in sequence after PackCRCError
		/// (9). Pinning it keeps it at 10 even if members are inserted above.
		/// </summary>
		SendError = 10,
	}
	
	/// <summary>
	/// For failures after mSk is in use: records the reason, closes the current socket, and returns
	/// false so callers can return it directly.
	/// </summary>
	bool _ConnectError(ErrorType typ)
	{
		mLastError = typ;
		Close();
		return false;
	}
	
	/// <summary>
	/// For failures during ConnectSocket: closes only the given socket, which may be null, and
	/// leaves the current mSk open.
	/// </summary>
	bool _ConnectError(ErrorType typ, Socket sk)
	{
		mLastError = typ;
		if(sk != null)
			sk.Close();
		return false;
	}

	bool ConnectSocket(string host, int port)
	{
		// LastError is cleared only here, so after any failed call it keeps the reason until the
		// next connect attempt.
		mLastError = ErrorType.None;

		IPAddress ip;
		// An IP literal skips DNS. Anything else is resolved, and only the first returned address
		// is used.
		if (!IPAddress.TryParse (host, out ip)) {
			IPAddress[] rslt = new IPAddress[]{ null };
			var ar = Dns.BeginGetHostEntry (host, null, rslt);
			// Resolution may take up to 3 seconds. On timeout the lookup is not waited for further
			// and its result is ignored.
			if (!ar.AsyncWaitHandle.WaitOne (3000))
				return _ConnectError (ErrorType.DNSResolveTimeout, null);
			try {  //domain address
				// An empty AddressList throws IndexOutOfRangeException, and a failed lookup throws
				// from EndGetHostEntry. Both end up as DNSResolveFail.
				ip = rslt [0] = Dns.EndGetHostEntry (ar).AddressList [0];
			} catch (Exception) {
				ip = null;
			}
			if (ip == null)
				return _ConnectError (ErrorType.DNSResolveFail, null);
		}

		// The socket family follows the resolved address, so IPv4 and IPv6 addresses each get a
		// matching socket.
		var sk = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
		var ar2 = sk.BeginConnect(ip, port, ConnectCallBack, sk);
		// The connect may take up to 3 seconds. On timeout only the new socket is closed, and any
		// current mSk stays untouched.
		if (!ar2.AsyncWaitHandle.WaitOne(3000))
			return _ConnectError(ErrorType.SocketConnectTimeout, sk);
		// ConnectCallBack swallows EndConnect errors, so a refused connect shows up here only as
		// Connected being false.
		if(!sk.Connected)
			return _ConnectError(ErrorType.SocketConnectFail, sk);
		// Disabling Nagle sends each small packet immediately instead of holding it for
		// coalescing.
		sk.NoDelay = true;

		// The old socket is closed only after the new one has connected. Every failure above
		// leaves the existing connection in place.
		Close();
		mSk = sk;

		// Unread bytes from the previous socket are discarded. The send ring and ids are kept for
		// Reconnect.
		mRecvPos = mReadPos = 0;
		return true;
	}

	void DnsCallBack (IAsyncResult ar)
	{
		// The state object is an IPAddress[] whose slot 0 receives the first resolved address. A
		// failed lookup leaves the slot as it was.
		var rslt = ar.AsyncState as IPAddress[];
		try {  //domain address
			var entry = Dns.EndGetHostEntry (ar);
			rslt [0] = entry.AddressList [0];
		} catch (Exception) {
		}
	}	

	void ConnectCallBack (IAsyncResult ar)
	{
		// This runs on a callback thread. Any exception is dropped, and the outcome is read back
		// in ConnectSocket through sk.Connected.
		var sk = ar.AsyncState as Socket;
		try {
			sk.EndConnect (ar);
			//because, sk.EndConnect may not really connected when return,so do loopDelay
			while (!sk.Connected) {
				Thread.Sleep (1);
			}
		} catch (Exception) {
		}
	}

	public bool Connect(string host, int port)
	{
		if(!ConnectSocket(host, port)) return false;

		// The handshake borrows the start of the send buffer. This is allowed because the send
		// positions are reset to 0 below, so the next packet overwrites it.
		mBw.BaseStream.Position = 0;

		// The handshake packet is only its own length, 2, with no body, checksum or mask.
		mBw.Write((ushort)2);  // length
		
		if(!SendSocket(mSendBuffer, 0, 2))
			return false;  // socket error

		// Poll's timeout is in microseconds: 3000000 is 3 seconds. Together with the two 3-second
		// waits in ConnectSocket, Connect can block the caller for about 9 seconds.
		if(!mSk.Poll(3000000, SelectMode.SelectRead))
			return _ConnectError(ErrorType.ResponsePacketTimeout);

		// The reply must be complete after the one read done by each NeedRecvSize call. Otherwise
		// it counts as a packet error.
		if(!TryRecvBuff())
			return _ConnectError(ErrorType.ResponsePacketError);

		// This difference is the body size after the 2-byte length. The reply must be exactly 8
		// bytes, 10 on the wire, holding the token.
		if(mReadPos - mBr.BaseStream.Position != 8)
		{
			// 响应包长度错误
			return _ConnectError(ErrorType.ResponsePacketError);
		}

		// The token is kept for Reconnect, which treats 0 as having no session.
		mToken = mBr.ReadInt64();

		// Reset the counters for a new session. With first = 1 and last = 0 the range of kept send
		// ids is empty. mRecvId = 0 makes the first received packet use id 1 for its mask.
		mSendIdFirst = 1;  // client send first
		mSendIdLast = 0;
		mRecvId = 0;

		// The ring starts empty at offset 0, which also drops whatever the handshake wrote there.
		mSendPosFirst = 0;
		mSendPosLast = 0;

		mSessionId = 0;

		return true;
	}

	public bool Reconnect(string host, int port)
	{
		// A token of 0 is taken to mean there is no session to resume. The null-socket overload is
		// used, so any current socket is left open.
		if(mToken == 0)
			return _ConnectError(ErrorType.ReconnectRefuse, null);

		// ConnectSocket keeps the old socket until the new one is connected. It leaves the send
		// ring, the ids and the token as they are, which the resend below depends on.
		if(!ConnectSocket(host, port))
			return false;

		// The reconnect request is 18 bytes: the ushort length 18, the long token (8),
		// mSendIdFirst (4) and mRecvId (4), so 2 + 8 + 4 + 4 = 18. It is sent without a checksum
		// or mask.
		using(var bio = new MemoryStream(18))
		using(var bw = new BinaryWriter(bio))
		{
			bw.Write((ushort)18);  // length
			bw.Write(mToken);
			bw.Write(mSendIdFirst);
			bw.Write(mRecvId);
			
			if(!SendSocket(bio.GetBuffer(), 0, 18))
				return false;  // socket error
		}

		if(!mSk.Poll(3000000, SelectMode.SelectRead))
			return _ConnectError(ErrorType.ResponsePacketTimeout);

		if(!TryRecvBuff())
			return _ConnectError(ErrorType.ResponsePacketError);

		// The reply body must be exactly 4 bytes, the uint read below. Any other size is treated
		// as a refusal and closes the new socket.
		if(mReadPos - mBr.BaseStream.Position != 4)
		{
			// 响应包长度错误
			return _ConnectError(ErrorType.ReconnectRefuse);
		}

		// Send ids up to this value are not sent again. mSendIdFirst is not moved, so those
		// packets stay in the ring until BeginSend overwrites them.
		uint regPoint = mBr.ReadUInt32();

		// 重发没被服务器确认的封包
		int sendPos = mSendPosFirst;
		// The walk starts at the oldest kept packet and replays the ring layout with the same wrap
		// rule BeginSend used. Ids at or below regPoint are only skipped over. Example: first = 5,
		// last = 8, regPoint = 6 resends ids 7 and 8. Right after Connect, first = 1 and last = 0,
		// so the loop does not run.
		for(uint idx = mSendIdFirst; idx <= mSendIdLast; ++idx)
		{
			// This reads the little-endian ushort length that EndSend wrote at the packet start.
			// The length includes the header, so adding it lands on the next packet.
			int len = mSendBuffer[sendPos] | (mSendBuffer[sendPos + 1] << 8);
			if(idx > regPoint)
			{
				// The stored bytes go out unchanged, still masked with the id they were first sent
				// with. They are not re-masked with a new id.
				if(!SendSocket(mSendBuffer, sendPos, len))
					return false;  // socket error
			}
			sendPos += len;
			// This must stay the same wrap rule as in BeginSend. A packet never starts where fewer
			// than MAX_SEND_PACK bytes remain before the end of the array.
			if(sendPos + MAX_SEND_PACK > mSendBuffer.Length)
				sendPos = 0;
		}

		return true;
	}

	public void Close()
	{
		if(mSk != null)
		{
			// The token, ids and send ring survive Close, so Reconnect can resume the session
			// afterwards. Calling Close again is harmless.
			mSk.Close();
			Logger.Log ("mSk set null");
			mSk = null;

		}
	}
	
	bool SendSocket(byte[] buf, int pos, int len)
	{
		// When there is no socket this returns false without setting LastError.
		if(!Connected)
			return false;
		int ret = mSk.Send(buf, pos, len, SocketFlags.None);
		// A short write counts as a send error and closes the socket. The || returns true on a
		// full write and otherwise returns _ConnectError's false.
		return ret == len || _ConnectError(ErrorType.SendError);
	}

	void BeginSend()
	{
		// The send buffer is a ring. Each packet gets a reserved window of up to MAX_SEND_PACK
		// bytes starting at mSendPosLast. Packets from mSendPosFirst up to mSendPosLast are kept
		// so Reconnect can resend them. They are dropped only when a new window would overwrite
		// them.
		bool noRelease = false;
		int end = mSendPosLast + MAX_SEND_PACK;
		// Wrap to the start when the reserved window would run past the end of the array. Example
		// with the default 65536-byte buffer: mSendPosLast = 62000 gives end = 66096 > 65536, so
		// the next packet is written at 0 and end becomes 4096.
		if(end > mSendBuffer.Length)
		{
			// 回到缓冲区开头
			mSendPosLast = 0;
			end = MAX_SEND_PACK;
		}
		else if(mSendPosFirst <= mSendPosLast)
		{
			noRelease = true;
		}

		if(!noRelease)
		{
			// 丢弃将被覆盖的旧封包
			while(mSendPosFirst <= end)
			{
				int len = mSendBuffer[mSendPosFirst] | (mSendBuffer[mSendPosFirst + 1] << 8);
				mSendPosFirst += len;
				mSendIdFirst++;
				// The wrap test must match the one at the top of BeginSend. Otherwise the first
				// pointer would walk to a different offset than the one the next packet was
				// actually written at. Reconnect's resend walk uses the same rule.
				if(mSendPosFirst + MAX_SEND_PACK > mSendBuffer.Length)
				{
					mSendPosFirst = 0;
					break;
				}
			}
		}

		// Six bytes are left free for the ushort length and the uint checksum. EndSend fills them
		// in after the payload is known. Every packet, header included, has to fit in
		// MAX_SEND_PACK bytes, because only that much room is cleared above.
		mBw.BaseStream.Position = mSendPosLast + 6;  // length + crc
	}

	bool EndSend()
	{
		// The writer position after serializing marks the end of the payload. The payload runs
		// from mSendPosLast + 6 up to here.
		int end = (int)mBw.BaseStream.Position;
		uint crc = Adler32(mSendBuffer, mSendPosLast + 6, end);
		mSendIdLast++;
		// The payload is masked in place after its checksum is taken, so the checksum covers the
		// plain bytes. The key is crc + mSendIdLast, which wraps modulo 2^32 in the default
		// unchecked context. mSendIdLast is incremented first, so the first packet after Connect
		// is masked with id 1, matching mSendIdFirst = 1. The receiver has to use the same
		// numbering for its counter.
		MaskBuf(mSendBuffer, crc + mSendIdLast, mSendPosLast + 6, end);

		mBw.BaseStream.Position = mSendPosLast;
		// The length counts the 6-byte header as well. Example: a payload of just the type id and
		// sid is 4 + 4 = 8 bytes, so the length written is 14. It is written little-endian, the
		// layout Reconnect and BeginSend decode by hand.
		mBw.Write((ushort)(end - mSendPosLast));  // length
		mBw.Write(crc);

		// mSendPosLast advances even when sending fails. The masked packet then stays inside the
		// kept range, and Reconnect can send it again.
		bool ret = SendSocket(mSendBuffer, mSendPosLast, end - mSendPosLast);
		mSendPosLast = end;
		return ret;
	}

	bool TryRecvSocket()
	{
		if(!Connected)
			return false;

		// Poll with 0 microseconds does not block. A socket also reports readable when the peer
		// has closed or reset the connection, and the Available check below tells these cases
		// apart.
		if(!mSk.Poll(0, SelectMode.SelectRead))
			return false;

		// Readable with no bytes available means the connection has ended. The socket is closed,
		// and Connected turns false.
		if(mSk.Available <= 0)
		{
			// 对端已断开
			_ConnectError(ErrorType.TargetDisconnected);
			return false;
		}

		// Data is appended into the free tail after mRecvPos. NeedRecvSize has already moved
		// unread data forward when it needed the room.
		int len = mSk.Receive(mRecvBuffer, mRecvPos, mRecvBuffer.Length - mRecvPos, SocketFlags.None);
		Assert(len > 0, "empty");
		mRecvPos += len;
		return true;
	}

	bool NeedRecvSize(int size)
	{
		// A size above the buffer length could never be satisfied. TryRecvBuff asks for at most
		// 65535, the largest 16-bit length, which equals the buffer size.
		if(size > mRecvBuffer.Length)
			throw new Exception("buffer not enough - " + size);

		// There is enough buffered data already, so the socket is not touched.
		if(mRecvPos >= mReadPos + size)
			return true;

		// Rule kept here: 0 <= mReadPos <= mRecvPos <= mRecvBuffer.Length. Bytes before mReadPos
		// have been consumed. Bytes from mReadPos to mRecvPos are received but not yet parsed.
		if(mReadPos > 0)
		{
			// 空间不足, 前移
			if(mReadPos + size > mRecvBuffer.Length || mRecvPos == mReadPos)
			{
				for(int idx = mReadPos; idx < mRecvPos; ++idx)
					mRecvBuffer[idx - mReadPos] = mRecvBuffer[idx];

				mRecvPos -= mReadPos;
				mReadPos = 0;
			}
		}

		// At most one Receive happens per call. A packet longer than what is buffered plus one
		// read makes this return false, and Recv returns null until a later call has the rest.
		// Nothing is consumed in the meantime.
		if(!TryRecvSocket())
			return false;

		return mRecvPos >= mReadPos + size;
	}

	/// <summary>
	/// On success, mBr is positioned just after the 2-byte length, and mReadPos already points past
	/// the whole packet. Callers read the body between those two offsets. On false nothing is
	/// consumed.
	/// </summary>
	bool TryRecvBuff()
	{
		if(!NeedRecvSize(2))
			return false;

		// The little-endian ushort length includes its own 2 bytes, so it is never below 2.
		int len = mRecvBuffer[mReadPos] | (mRecvBuffer[mReadPos + 1] << 8);
		Assert(len >= 2, "empty");

		// The buffer may be compacted in this call, but len has already been read, and compaction
		// keeps the unread bytes in order from index 0.
		if(!NeedRecvSize(len))
			return false;

		mBr.BaseStream.Position = mReadPos + 2;
		// The packet is marked consumed before its body is parsed. A later failure in Recv
		// therefore does not make the next call read the same bytes again.
		mReadPos += len;
		return true;
	}

	static void MaskBuf(byte[] buf, uint msk, int pos, int end)
	{
		// This is an XOR stream, so running it twice with the same key restores the data. That
		// lets one routine both mask on send and unmask on receive. The stream restarts at pos, so
		// a packet's bytes mask the same way wherever they sit in the send ring. That is why
		// Reconnect can resend stored bytes unchanged.
		for(int idx = pos; idx < end; ++idx)
		{
			// mod is the byte's offset within its 4-byte group, counted from pos and not from the
			// buffer start. The key steps once at the start of each group. Byte k of the group is
			// XORed with byte k of the key, lowest byte first. Example with msk = 0: the first
			// step gives 1, so byte 0 is XORed with 0x01 and bytes 1 to 3 are left as they are.
			// The next step gives 134775814 = 0x08088406, so bytes 4 to 7 are XORed with 0x06,
			// 0x84, 0x08, 0x08.
			int mod = (idx - pos) & 3;
			if(mod == 0)
				msk = msk * 134775813 + 1;  // borland
			buf[idx] ^= (byte)(msk >> (mod * 8));
		}
	}

	/// <summary>
	/// Standard Adler-32 over [pos, end). 65521 is the largest prime below 65536, and reducing at
	/// every step keeps both sums below it, so they never overflow. Example: one byte 0x61 gives s1
	/// = 98 and s2 = 98, so the result is 0x00620062.
	/// </summary>
	static uint Adler32(byte[] buf, int pos, int end)
	{
		// Adler-32 checksum algorithm
		uint s1 = 1, s2 = 0;
		for(int idx = pos; idx < end; ++idx)
		{
			s1 = (s1 + buf[idx]) % 65521;
			s2 = (s2 + s1) % 65521;
		}
		return (s2 << 16) + s1;
	}

	static void Assert(bool con, string msg = "empty", object obj = null)
	{
		// Throws a plain Exception. Callers such as Recv and the writers let it propagate.
		if(!con)
			throw new Exception("assert failed:" + msg + obj ?? "");
	}

	/// <summary>
	/// Maps the int type id at the start of each received payload to its parser. It is filled only
	/// by the static constructor and shared by every instance.
	/// </summary>
	static Dictionary<int, Func<BinaryReader, toc_base>> msReader =
		new Dictionary<int, Func<BinaryReader, toc_base>>();

	public toc_base Recv()
	{
		// null means no complete packet is buffered yet, or that the checksum failed. Check
		// LastError or Connected to tell them apart.
		if(!TryRecvBuff())
			return null;  // no more data

		// Reading the checksum moves mBr to the start of the payload. The payload ends at
		// mReadPos, which TryRecvBuff already advanced.
		uint packCRC = mBr.ReadUInt32();
		int posData = (int)mBr.BaseStream.Position;

		mRecvId++;
		// Unmasking must come before the checksum, because the sender checksummed the plain
		// payload. The key is the header checksum plus this side's packet count. mRecvId is
		// incremented first, so the first packet after Connect uses id 1. Both ends must count the
		// same packets from the handshake on. A skipped or extra packet shifts the key, and every
		// later packet then fails the check below.
		MaskBuf(mRecvBuffer, packCRC + mRecvId, posData, mReadPos);

		uint currCRC = Adler32(mRecvBuffer, posData, mReadPos);
		if(packCRC != currCRC)
		{
			// On a checksum mismatch the socket is closed and LastError becomes PackCRCError.
			// mRecvId has already counted this packet.
			_ConnectError(ErrorType.PackCRCError);
			return null;
		}

		// The type id is the first payload field. A type with no entry in msReader makes the
		// Dictionary throw KeyNotFoundException, after the packet has been consumed and counted.
		int typ = mBr.ReadInt32();
		var fn = msReader[typ];

		var proto = fn(mBr);
		// The reader must stop exactly at the packet end. This catches field order or width drift
		// between this code and the sender, but only when the total length differs.
		Assert(mBr.BaseStream.Position == mReadPos, "接收协议解析出错", proto);
		return proto;
	}

	public bool Send(tos_base proto)
	{
		// sid is set before serialization because every writer puts sid as the last field.
		// Pre-incrementing makes the first sid after Connect 1. Reconnect does not reset it.
		proto.sid = ++mSessionId;
		BeginSend();
		// The writer is chosen by exact runtime type, so a subclass of a registered type has no
		// entry and throws. An exception thrown here or in a writer leaves mSendPosLast and
		// mSendIdLast unchanged, so the partly written bytes are overwritten by the next Send.
		msWriter[proto.GetType()](proto, mBw);
		return EndSend();
	}

	/// <summary>
	/// Maps the exact runtime type of an outgoing message to its serializer. Static field
	/// initializers run before the static constructor body, so both dictionaries exist when they
	/// are filled.
	/// </summary>
	static Dictionary<Type, Action<tos_base, BinaryWriter>> msWriter =
		new Dictionary<Type, Action<tos_base, BinaryWriter>>();

	
	public NetConnect(int sendBuf = 65536)
	{
		// The buffer must be larger than MAX_SEND_PACK. A packet window that runs past the end of
		// a smaller array would throw from the fixed-size MemoryStream.
		mSendBuffer	= new byte[sendBuf];
		// mRecvBuffer is created by its field initializer before the constructor body runs. Reader
		// and writer work in place over the two arrays, and their stream positions are plain
		// buffer offsets.
		mBr = new BinaryReader(new MemoryStream(mRecvBuffer));
		mBw = new BinaryWriter(new MemoryStream(mSendBuffer));
	}
	
	byte[] mSendBuffer;
	/// <summary>
	/// 65535 is the largest value of the 16-bit length prefix, so any single packet fits once
	/// compacted to the front.
	/// </summary>
	byte[] mRecvBuffer = new byte[65535];
	
	BinaryReader mBr;
	BinaryWriter mBw;
	
	Socket mSk;
	ErrorType mLastError;
	
	/// <summary>
	/// The largest packet, header included, that BeginSend reserves room for. Its value is also the
	/// wrap threshold for both ring pointers.
	/// </summary>
	const int MAX_SEND_PACK = 4096;
	
	/// <summary>
	/// Ids of the oldest and newest packets still kept in the send ring. The range is empty when
	/// first equals last + 1.
	/// </summary>
	uint mSendIdFirst, mSendIdLast;
	/// <summary>
	/// The number of packets accepted since Connect. It doubles as the mask id for the next packet.
	/// </summary>
	uint mRecvId;
	long mToken;
	
	/// <summary>
	/// mRecvPos is the end of received data and mReadPos the start of the next unparsed packet,
	/// both offsets into mRecvBuffer.
	/// </summary>
	int mRecvPos, mReadPos;
	
	/// <summary>
	/// Byte offset of the oldest kept packet, and the offset where the next packet will be written.
	/// </summary>
	int mSendPosFirst, mSendPosLast;
	
	uint mSessionId;
	
	/// <summary>
	/// This only checks that a socket object is held. A peer disconnect is noticed only when a
	/// receive or send fails.
	/// </summary>
	public bool Connected
	{
		get{ return mSk != null; }
	}
	
	/// <summary>
	/// The sid given to the most recently sent message, starting from 1 after Connect.
	/// </summary>
	public uint SessionId
	{
		get{ return mSessionId; }
	}

	public ErrorType LastError
	{
		get{ return mLastError; }
	}

	static NetConnect()
	{
		//this code is auto generated by pbtool
		msReader[65537] = Read_toc_login_create;  // enum:EnumLoginToc.login_create
		msWriter[typeof(tos_login_create)] = Write_tos_login_create;  // enum:EnumLoginTos.login_create
		msReader[65538] = Read_toc_login_verify;  // enum:EnumLoginToc.login_verify
		msWriter[typeof(tos_login_verify)] = Write_tos_login_verify;  // enum:EnumLoginTos.login_verify
		msReader[65539] = Read_toc_login_enter_game;  // enum:EnumLoginToc.login_enter_game
		msWriter[typeof(tos_login_enter_game)] = Write_tos_login_enter_game;  // enum:EnumLoginTos.login_enter_game
		msReader[65540] = Read_toc_login_get_name;  // enum:EnumLoginToc.login_get_name
		msWriter[typeof(tos_login_get_name)] = Write_tos_login_get_name;  // enum:EnumLoginTos.login_get_name
		msReader[131073] = Read_toc_player_exe_lua;  // enum:EnumPlayerToc.player_exe_lua
		msWriter[typeof(tos_player_exe_lua)] = Write_tos_player_exe_lua;  // enum:EnumPlayerTos.player_exe_lua
		msReader[131074] = Read_toc_player_ping;  // enum:EnumPlayerToc.player_ping
		msWriter[typeof(tos_player_ping)] = Write_tos_player_ping;  // enum:EnumPlayerTos.player_ping
		msReader[131075] = Read_toc_player_err_msg;  // enum:EnumPlayerToc.player_err_msg
		msWriter[typeof(tos_player_leave_game)] = Write_tos_player_leave_game;  // enum:EnumPlayerTos.player_leave_game
		msReader[131077] = Read_toc_player_start_match;  // enum:EnumPlayerToc.player_start_match
		msWriter[typeof(tos_player_start_match)] = Write_tos_player_start_match;  // enum:EnumPlayerTos.player_start_match
		msWriter[typeof(tos_player_choose_camp)] = Write_tos_player_choose_camp;  // enum:EnumPlayerTos.player_choose_camp
		msWriter[typeof(tos_player_cancel_match)] = Write_tos_player_cancel_match;  // enum:EnumPlayerTos.player_cancel_match
		msReader[131080] = Read_toc_player_response_match;  // enum:EnumPlayerToc.player_response_match
		msReader[131081] = Read_toc_player_match_confirm;  // enum:EnumPlayerToc.player_match_confirm
		msWriter[typeof(tos_player_match_confirm)] = Write_tos_player_match_confirm;  // enum:EnumPlayerTos.player_match_confirm
		msReader[131082] = Read_toc_player_over_match;  // enum:EnumPlayerToc.player_over_match
		msReader[131083] = Read_toc_player_enter_ready;  // enum:EnumPlayerToc.player_enter_ready
		msReader[131084] = Read_toc_player_get_ready;  // enum:EnumPlayerToc.player_get_ready
		msWriter[typeof(tos_player_get_ready)] = Write_tos_player_get_ready;  // enum:EnumPlayerTos.player_get_ready
		msReader[131085] = Read_toc_player_cancel_ready;  // enum:EnumPlayerToc.player_cancel_ready
		msWriter[typeof(tos_player_cancel_ready)] = Write_tos_player_cancel_ready;  // enum:EnumPlayerTos.player_cancel_ready
		msReader[131086] = Read_toc_player_sync_time;  // enum:EnumPlayerToc.player_sync_time
		msReader[131087] = Read_toc_player_system_open_state;  // enum:EnumPlayerToc.player_system_open_state
		msWriter[typeof(tos_player_system_open_state)] = Write_tos_player_system_open_state;  // enum:EnumPlayerTos.player_system_open_state
		msReader[131088] = Read_toc_player_system_open_notify;  // enum:EnumPlayerToc.player_system_open_notify
		msReader[131089] = Read_toc_player_enter_battle;  // enum:EnumPlayerToc.player_enter_battle
		msReader[131090] = Read_toc_player_start_loading;  // enum:EnumPlayerToc.player_start_loading
		msReader[131091] = Read_toc_player_loading_finish;  // enum:EnumPlayerToc.player_loading_finish
		msWriter[typeof(tos_player_loading_finish)] = Write_tos_player_loading_finish;  // enum:EnumPlayerTos.player_loading_finish
		msReader[131092] = Read_toc_player_item_data;  // enum:EnumPlayerToc.player_item_data
		msWriter[typeof(tos_player_item_data)] = Write_tos_player_item_data;  // enum:EnumPlayerTos.player_item_data
		msReader[131093] = Read_toc_player_new_item;  // enum:EnumPlayerToc.player_new_item
		msReader[131094] = Read_toc_player_update_item;  // enum:EnumPlayerToc.player_update_item
		msReader[131095] = Read_toc_player_del_item;  // enum:EnumPlayerToc.player_del_item
		msReader[131096] = Read_toc_player_use_item;  // enum:EnumPlayerToc.player_use_item
		msWriter[typeof(tos_player_use_item)] = Write_tos_player_use_item;  // enum:EnumPlayerTos.player_use_item
		msWriter[typeof(tos_player_sell_item)] = Write_tos_player_sell_item;  // enum:EnumPlayerTos.player_sell_item
		msReader[131098] = Read_toc_player_player_data;  // enum:EnumPlayerToc.player_player_data
		msWriter[typeof(tos_player_player_data)] = Write_tos_player_player_data;  // enum:EnumPlayerTos.player_player_data
		msReader[131099] = Read_toc_player_view_player;  // enum:EnumPlayerToc.player_view_player
		msWriter[typeof(tos_player_view_player)] = Write_tos_player_view_player;  // enum:EnumPlayerTos.player_view_player
		msReader[131100] = Read_toc_player_gm;  // enum:EnumPlayerToc.player_gm
		msWriter[typeof(tos_player_gm)] = Write_tos_player_gm;  // enum:EnumPlayerTos.player_gm
		msReader[131101] = Read_toc_player_player_attribute;  // enum:EnumPlayerToc.player_player_attribute
		msReader[131102] = Read_toc_player_hero_data;  // enum:EnumPlayerToc.player_hero_data
		msReader[131103] = Read_toc_player_hero_upskill;  // enum:EnumPlayerToc.player_hero_upskill
		msWriter[typeof(tos_player_hero_upskill)] = Write_tos_player_hero_upskill;  // enum:EnumPlayerTos.player_hero_upskill
		msReader[131104] = Read_toc_player_hero_equip_inherit;  // enum:EnumPlayerToc.player_hero_equip_inherit
		msWriter[typeof(tos_player_hero_equip_inherit)] = Write_tos_player_hero_equip_inherit;  // enum:EnumPlayerTos.player_hero_equip_inherit
		msReader[131105] = Read_toc_player_hero_attribute;  // enum:EnumPlayerToc.player_hero_attribute
		msWriter[typeof(tos_player_fight_reconnect)] = Write_tos_player_fight_reconnect;  // enum:EnumPlayerTos.player_fight_reconnect
		msReader[131107] = Read_toc_player_in_fight;  // enum:EnumPlayerToc.player_in_fight
		msReader[131108] = Read_toc_player_history_record;  // enum:EnumPlayerToc.player_history_record
		msWriter[typeof(tos_player_history_record)] = Write_tos_player_history_record;  // enum:EnumPlayerTos.player_history_record
		msReader[131109] = Read_toc_player_mail_list;  // enum:EnumPlayerToc.player_mail_list
		msWriter[typeof(tos_player_mail_list)] = Write_tos_player_mail_list;  // enum:EnumPlayerTos.player_mail_list
		msReader[131110] = Read_toc_player_take_mail;  // enum:EnumPlayerToc.player_take_mail
		msWriter[typeof(tos_player_take_mail)] = Write_tos_player_take_mail;  // enum:EnumPlayerTos.player_take_mail
		msReader[131111] = Read_toc_player_take_all_mail;  // enum:EnumPlayerToc.player_take_all_mail
		msWriter[typeof(tos_player_take_all_mail)] = Write_tos_player_take_all_mail;  // enum:EnumPlayerTos.player_take_all_mail
		msReader[131112] = Read_toc_player_read_mail;  // enum:EnumPlayerToc.player_read_mail
		msWriter[typeof(tos_player_read_mail)] = Write_tos_player_read_mail;  // enum:EnumPlayerTos.player_read_mail
		msReader[131113] = Read_toc_player_del_mail;  // enum:EnumPlayerToc.player_del_mail
		msWriter[typeof(tos_player_del_mail)] = Write_tos_player_del_mail;  // enum:EnumPlayerTos.player_del_mail
		msWriter[typeof(tos_player_del_all_mail)] = Write_tos_player_del_all_mail;  // enum:EnumPlayerTos.player_del_all_mail
		msReader[131115] = Read_toc_player_new_mail;  // enum:EnumPlayerToc.player_new_mail
		msReader[131116] = Read_toc_player_use_exchange_code;  // enum:EnumPlayerToc.player_use_exchange_code
		msWriter[typeof(tos_player_use_exchange_code)] = Write_tos_player_use_exchange_code;  // enum:EnumPlayerTos.player_use_exchange_code
		msReader[131117] = Read_toc_player_notice;  // enum:EnumPlayerToc.player_notice
		msWriter[typeof(tos_player_complain)] = Write_tos_player_complain;  // enum:EnumPlayerTos.player_complain
		msReader[131119] = Read_toc_player_choose_hero;  // enum:EnumPlayerToc.player_choose_hero
		msWriter[typeof(tos_player_choose_hero)] = Write_tos_player_choose_hero;  // enum:EnumPlayerTos.player_choose_hero
		msReader[131120] = Read_toc_player_server_value;  // enum:EnumPlayerToc.player_server_value
		msReader[131121] = Read_toc_player_client_value;  // enum:EnumPlayerToc.player_client_value
		msWriter[typeof(tos_player_client_value_update)] = Write_tos_player_client_value_update;  // enum:EnumPlayerTos.player_client_value_update
		msWriter[typeof(tos_player_chat)] = Write_tos_player_chat;  // enum:EnumPlayerTos.player_chat
		msReader[131124] = Read_toc_player_chat_msg;  // enum:EnumPlayerToc.player_chat_msg
		msReader[131125] = Read_toc_player_offline_chat_msg;  // enum:EnumPlayerToc.player_offline_chat_msg
		msWriter[typeof(tos_player_view_chat_msg_cache)] = Write_tos_player_view_chat_msg_cache;  // enum:EnumPlayerTos.player_view_chat_msg_cache
		msWriter[typeof(tos_player_comfirm_offline_msg)] = Write_tos_player_comfirm_offline_msg;  // enum:EnumPlayerTos.player_comfirm_offline_msg
		msReader[131128] = Read_toc_player_signin_data;  // enum:EnumPlayerToc.player_signin_data
		msWriter[typeof(tos_player_signin_data)] = Write_tos_player_signin_data;  // enum:EnumPlayerTos.player_signin_data
		msReader[131129] = Read_toc_player_daily_signin;  // enum:EnumPlayerToc.player_daily_signin
		msWriter[typeof(tos_player_daily_signin)] = Write_tos_player_daily_signin;  // enum:EnumPlayerTos.player_daily_signin
		msReader[131130] = Read_toc_player_newbie_signin;  // enum:EnumPlayerToc.player_newbie_signin
		msWriter[typeof(tos_player_newbie_signin)] = Write_tos_player_newbie_signin;  // enum:EnumPlayerTos.player_newbie_signin
		msReader[131131] = Read_toc_player_daily_signin_reward;  // enum:EnumPlayerToc.player_daily_signin_reward
		msWriter[typeof(tos_player_daily_signin_reward)] = Write_tos_player_daily_signin_reward;  // enum:EnumPlayerTos.player_daily_signin_reward
		msWriter[typeof(tos_player_invite)] = Write_tos_player_invite;  // enum:EnumPlayerTos.player_invite
		msReader[131133] = Read_toc_player_be_invited;  // enum:EnumPlayerToc.player_be_invited
		msReader[131134] = Read_toc_player_reply_invite;  // enum:EnumPlayerToc.player_reply_invite
		msWriter[typeof(tos_player_reply_invite)] = Write_tos_player_reply_invite;  // enum:EnumPlayerTos.player_reply_invite
		msReader[131135] = Read_toc_player_join_team;  // enum:EnumPlayerToc.player_join_team
		msReader[131136] = Read_toc_player_team_info;  // enum:EnumPlayerToc.player_team_info
		msReader[131137] = Read_toc_player_leave_team;  // enum:EnumPlayerToc.player_leave_team
		msWriter[typeof(tos_player_leave_team)] = Write_tos_player_leave_team;  // enum:EnumPlayerTos.player_leave_team
		msReader[131138] = Read_toc_player_transfer_leader;  // enum:EnumPlayerToc.player_transfer_leader
		msWriter[typeof(tos_player_transfer_leader)] = Write_tos_player_transfer_leader;  // enum:EnumPlayerTos.player_transfer_leader
		msWriter[typeof(tos_player_remove_teammate)] = Write_tos_player_remove_teammate;  // enum:EnumPlayerTos.player_remove_teammate
		msReader[131140] = Read_toc_player_change_camp;  // enum:EnumPlayerToc.player_change_camp
		msWriter[typeof(tos_player_change_camp)] = Write_tos_player_change_camp;  // enum:EnumPlayerTos.player_change_camp
		msReader[131141] = Read_toc_player_apply_enter_team;  // enum:EnumPlayerToc.player_apply_enter_team
		msWriter[typeof(tos_player_apply_enter_team)] = Write_tos_player_apply_enter_team;  // enum:EnumPlayerTos.player_apply_enter_team
		msReader[131142] = Read_toc_player_reply_apply;  // enum:EnumPlayerToc.player_reply_apply
		msWriter[typeof(tos_player_reply_apply)] = Write_tos_player_reply_apply;  // enum:EnumPlayerTos.player_reply_apply
		msReader[131143] = Read_toc_player_mission_data;  // enum:EnumPlayerToc.player_mission_data
		msWriter[typeof(tos_player_mission_data)] = Write_tos_player_mission_data;  // enum:EnumPlayerTos.player_mission_data
		msReader[131144] = Read_toc_player_modify_mission;  // enum:EnumPlayerToc.player_modify_mission
		msReader[131145] = Read_toc_player_get_mission_reward;  // enum:EnumPlayerToc.player_get_mission_reward
		msWriter[typeof(tos_player_get_mission_reward)] = Write_tos_player_get_mission_reward;  // enum:EnumPlayerTos.player_get_mission_reward
		msReader[131146] = Read_toc_player_weekly_mission_activity;  // enum:EnumPlayerToc.player_weekly_mission_activity
		msWriter[typeof(tos_player_weekly_mission_activity)] = Write_tos_player_weekly_mission_activity;  // enum:EnumPlayerTos.player_weekly_mission_activity
		msReader[131147] = Read_toc_player_daily_mission_activity;  // enum:EnumPlayerToc.player_daily_mission_activity
		msWriter[typeof(tos_player_daily_mission_activity)] = Write_tos_player_daily_mission_activity;  // enum:EnumPlayerTos.player_daily_mission_activity
		msReader[131148] = Read_toc_player_ability_info;  // enum:EnumPlayerToc.player_ability_info
		msWriter[typeof(tos_player_ability_info)] = Write_tos_player_ability_info;  // enum:EnumPlayerTos.player_ability_info
		msReader[131149] = Read_toc_player_choose_ability;  // enum:EnumPlayerToc.player_choose_ability
		msWriter[typeof(tos_player_choose_ability)] = Write_tos_player_choose_ability;  // enum:EnumPlayerTos.player_choose_ability
		msReader[131150] = Read_toc_player_unlock_ability;  // enum:EnumPlayerToc.player_unlock_ability
		msReader[131151] = Read_toc_player_notice_obtain_items;  // enum:EnumPlayerToc.player_notice_obtain_items
		msWriter[typeof(tos_player_leave_settle)] = Write_tos_player_leave_settle;  // enum:EnumPlayerTos.player_leave_settle
		msReader[131153] = Read_toc_player_mall_buy_item;  // enum:EnumPlayerToc.player_mall_buy_item
		msWriter[typeof(tos_player_mall_buy_item)] = Write_tos_player_mall_buy_item;  // enum:EnumPlayerTos.player_mall_buy_item
		msReader[131154] = Read_toc_player_choose_skin;  // enum:EnumPlayerToc.player_choose_skin
		msWriter[typeof(tos_player_choose_skin)] = Write_tos_player_choose_skin;  // enum:EnumPlayerTos.player_choose_skin
		msReader[131155] = Read_toc_player_mall_record;  // enum:EnumPlayerToc.player_mall_record
		msReader[131156] = Read_toc_player_mall_send;  // enum:EnumPlayerToc.player_mall_send
		msWriter[typeof(tos_player_mall_send)] = Write_tos_player_mall_send;  // enum:EnumPlayerTos.player_mall_send
		msReader[131157] = Read_toc_player_check_fight;  // enum:EnumPlayerToc.player_check_fight
		msWriter[typeof(tos_player_check_fight)] = Write_tos_player_check_fight;  // enum:EnumPlayerTos.player_check_fight
		msWriter[typeof(tos_player_log_event)] = Write_tos_player_log_event;  // enum:EnumPlayerTos.player_log_event
		msReader[131159] = Read_toc_player_kickout;  // enum:EnumPlayerToc.player_kickout
		msReader[131160] = Read_toc_player_event_list;  // enum:EnumPlayerToc.player_event_list
		msReader[131161] = Read_toc_player_take_event_reward;  // enum:EnumPlayerToc.player_take_event_reward
		msWriter[typeof(tos_player_take_event_reward)] = Write_tos_player_take_event_reward;  // enum:EnumPlayerTos.player_take_event_reward
		msReader[131162] = Read_toc_player_achievement_data;  // enum:EnumPlayerToc.player_achievement_data
		msWriter[typeof(tos_player_achievement_data)] = Write_tos_player_achievement_data;  // enum:EnumPlayerTos.player_achievement_data
		msReader[131163] = Read_toc_player_achievement_point;  // enum:EnumPlayerToc.player_achievement_point
		msReader[131164] = Read_toc_player_achievement_point_reward;  // enum:EnumPlayerToc.player_achievement_point_reward
		msWriter[typeof(tos_player_achievement_point_reward)] = Write_tos_player_achievement_point_reward;  // enum:EnumPlayerTos.player_achievement_point_reward
		msReader[131165] = Read_toc_player_achievement_point_status;  // enum:EnumPlayerToc.player_achievement_point_status
		msWriter[typeof(tos_player_achievement_point_status)] = Write_tos_player_achievement_point_status;  // enum:EnumPlayerTos.player_achievement_point_status
		msReader[131166] = Read_toc_player_achievement_point_status_changed;  // enum:EnumPlayerToc.player_achievement_point_status_changed
		msReader[131167] = Read_toc_player_set_icon;  // enum:EnumPlayerToc.player_set_icon
		msWriter[typeof(tos_player_set_icon)] = Write_tos_player_set_icon;  // enum:EnumPlayerTos.player_set_icon
		msReader[131168] = Read_toc_player_rename;  // enum:EnumPlayerToc.player_rename
		msWriter[typeof(tos_player_rename)] = Write_tos_player_rename;  // enum:EnumPlayerTos.player_rename
		msReader[131169] = Read_toc_player_buff_list;  // enum:EnumPlayerToc.player_buff_list
		msWriter[typeof(tos_player_buff_list)] = Write_tos_player_buff_list;  // enum:EnumPlayerTos.player_buff_list
		msReader[131170] = Read_toc_player_get_recommand_camp;  // enum:EnumPlayerToc.player_get_recommand_camp
		msWriter[typeof(tos_player_get_recommand_camp)] = Write_tos_player_get_recommand_camp;  // enum:EnumPlayerTos.player_get_recommand_camp
		msReader[131171] = Read_toc_player_hero_auto_convert;  // enum:EnumPlayerToc.player_hero_auto_convert
		msReader[131172] = Read_toc_player_create_room;  // enum:EnumPlayerToc.player_create_room
		msWriter[typeof(tos_player_create_room)] = Write_tos_player_create_room;  // enum:EnumPlayerTos.player_create_room
		msReader[131173] = Read_toc_player_room_join_player;  // enum:EnumPlayerToc.player_room_join_player
		msReader[131174] = Read_toc_player_room_info;  // enum:EnumPlayerToc.player_room_info
		msWriter[typeof(tos_player_room_invite)] = Write_tos_player_room_invite;  // enum:EnumPlayerTos.player_room_invite
		msReader[131176] = Read_toc_player_room_be_invited;  // enum:EnumPlayerToc.player_room_be_invited
		msReader[131177] = Read_toc_player_room_reply_invite;  // enum:EnumPlayerToc.player_room_reply_invite
		msWriter[typeof(tos_player_room_reply_invite)] = Write_tos_player_room_reply_invite;  // enum:EnumPlayerTos.player_room_reply_invite
		msWriter[typeof(tos_player_remove_room_player)] = Write_tos_player_remove_room_player;  // enum:EnumPlayerTos.player_remove_room_player
		msReader[131179] = Read_toc_player_transfer_room_leader;  // enum:EnumPlayerToc.player_transfer_room_leader
		msReader[131180] = Read_toc_player_dismiss_room;  // enum:EnumPlayerToc.player_dismiss_room
		msWriter[typeof(tos_player_room_add_ai)] = Write_tos_player_room_add_ai;  // enum:EnumPlayerTos.player_room_add_ai
		msWriter[typeof(tos_player_room_all_ai)] = Write_tos_player_room_all_ai;  // enum:EnumPlayerTos.player_room_all_ai
		msWriter[typeof(tos_player_room_choose_gamerule)] = Write_tos_player_room_choose_gamerule;  // enum:EnumPlayerTos.player_room_choose_gamerule
		msReader[131184] = Read_toc_player_room_change_camp;  // enum:EnumPlayerToc.player_room_change_camp
		msWriter[typeof(tos_player_room_change_camp)] = Write_tos_player_room_change_camp;  // enum:EnumPlayerTos.player_room_change_camp
		msReader[131185] = Read_toc_player_room_change_map;  // enum:EnumPlayerToc.player_room_change_map
		msWriter[typeof(tos_player_room_change_map)] = Write_tos_player_room_change_map;  // enum:EnumPlayerTos.player_room_change_map
		msReader[131186] = Read_toc_player_leave_room;  // enum:EnumPlayerToc.player_leave_room
		msWriter[typeof(tos_player_leave_room)] = Write_tos_player_leave_room;  // enum:EnumPlayerTos.player_leave_room
		msReader[196609] = Read_toc_fight_settle;  // enum:EnumFightToc.fight_settle
		msWriter[typeof(tos_fight_settle)] = Write_tos_fight_settle;  // enum:EnumFightTos.fight_settle
		msReader[196610] = Read_toc_fight_broadcast_offline;  // enum:EnumFightToc.fight_broadcast_offline
		msWriter[typeof(tos_fight_frame_rate)] = Write_tos_fight_frame_rate;  // enum:EnumFightTos.fight_frame_rate
		msReader[262145] = Read_toc_friend_update_data;  // enum:EnumFriendToc.friend_update_data
		msReader[262146] = Read_toc_friend_follow_list;  // enum:EnumFriendToc.friend_follow_list
		msWriter[typeof(tos_friend_follow_list)] = Write_tos_friend_follow_list;  // enum:EnumFriendTos.friend_follow_list
		msReader[262147] = Read_toc_friend_fans_list;  // enum:EnumFriendToc.friend_fans_list
		msWriter[typeof(tos_friend_fans_list)] = Write_tos_friend_fans_list;  // enum:EnumFriendTos.friend_fans_list
		msReader[262148] = Read_toc_friend_recommend_list;  // enum:EnumFriendToc.friend_recommend_list
		msWriter[typeof(tos_friend_recommend_list)] = Write_tos_friend_recommend_list;  // enum:EnumFriendTos.friend_recommend_list
		msReader[262149] = Read_toc_friend_follow_player;  // enum:EnumFriendToc.friend_follow_player
		msWriter[typeof(tos_friend_follow_player)] = Write_tos_friend_follow_player;  // enum:EnumFriendTos.friend_follow_player
		msReader[262150] = Read_toc_friend_unfollow_player;  // enum:EnumFriendToc.friend_unfollow_player
		msWriter[typeof(tos_friend_unfollow_player)] = Write_tos_friend_unfollow_player;  // enum:EnumFriendTos.friend_unfollow_player
		msReader[262151] = Read_toc_friend_send_daily_gift;  // enum:EnumFriendToc.friend_send_daily_gift
		msWriter[typeof(tos_friend_send_daily_gift)] = Write_tos_friend_send_daily_gift;  // enum:EnumFriendTos.friend_send_daily_gift
		msReader[262152] = Read_toc_friend_daily_gift_info;  // enum:EnumFriendToc.friend_daily_gift_info
		msWriter[typeof(tos_friend_daily_gift_info)] = Write_tos_friend_daily_gift_info;  // enum:EnumFriendTos.friend_daily_gift_info
		msReader[327681] = Read_toc_ranklist_get_list;  // enum:EnumRanklistToc.ranklist_get_list
		msWriter[typeof(tos_ranklist_get_list)] = Write_tos_ranklist_get_list;  // enum:EnumRanklistTos.ranklist_get_list
		msReader[327682] = Read_toc_ranklist_get_player_rank;  // enum:EnumRanklistToc.ranklist_get_player_rank
		msWriter[typeof(tos_ranklist_get_player_rank)] = Write_tos_ranklist_get_player_rank;  // enum:EnumRanklistTos.ranklist_get_player_rank
		msReader[393217] = Read_toc_rank_season;  // enum:EnumRankToc.rank_season
		msWriter[typeof(tos_rank_season)] = Write_tos_rank_season;  // enum:EnumRankTos.rank_season
		msReader[393218] = Read_toc_rank_result;  // enum:EnumRankToc.rank_result
		msReader[393219] = Read_toc_rank_upgrade_data_query;  // enum:EnumRankToc.rank_upgrade_data_query
		msWriter[typeof(tos_rank_upgrade_data_query)] = Write_tos_rank_upgrade_data_query;  // enum:EnumRankTos.rank_upgrade_data_query
		msReader[393220] = Read_toc_rank_upgrade_state;  // enum:EnumRankToc.rank_upgrade_state
		msReader[393221] = Read_toc_rank_last_result;  // enum:EnumRankToc.rank_last_result
		msWriter[typeof(tos_rank_last_result)] = Write_tos_rank_last_result;  // enum:EnumRankTos.rank_last_result
		msWriter[typeof(tos_rank_read_last_result)] = Write_tos_rank_read_last_result;  // enum:EnumRankTos.rank_read_last_result
		msReader[393223] = Read_toc_rank_upgrade_result;  // enum:EnumRankToc.rank_upgrade_result
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_login_create(BinaryReader br)
	{
		// Each reader starts after the type id, which Recv has already read. Fields must be read
		// in the sender's exact order and width. Every message body ends with the uint sid.
		toc_login_create pto;
		pto = new toc_login_create();
		pto.id = br.ReadInt64();  // base type
		pto.name = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_login_create(tos_base p, BinaryWriter bw)
	{
		tos_login_create pto = p as tos_login_create;
		Assert(pto != null, "null value: proto");
		// The int type id goes first in every payload, the position Recv reads it from on the
		// receiving end.
		bw.Write(65537);  // message type
		bw.Write(pto.name);  // base type
		// sid is always the last field, matching where every reader takes it.
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_login_verify(BinaryReader br)
	{
		toc_login_verify pto;
		pto = new toc_login_verify();
		pto.uid = br.ReadString();  // base type
		// begin toc_login_verify.list
		{
			// Lists carry a ushort count, then the elements. A count of 0 yields an empty array,
			// never null.
			int sz1 = br.ReadUInt16();
			toc_login_verify.RoleInfo[] ary1 = new toc_login_verify.RoleInfo[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				toc_login_verify.RoleInfo elm1 = new toc_login_verify.RoleInfo();
				elm1.id = br.ReadInt64();  // base type
				elm1.name = br.ReadString();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sdk_ret = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_login_verify(tos_base p, BinaryWriter bw)
	{
		tos_login_verify pto = p as tos_login_verify;
		Assert(pto != null, "null value: proto");
		bw.Write(65538);  // message type
		bw.Write(pto.sdkplat);  // base type
		bw.Write(pto.platform);  // base type
		bw.Write(pto.ext_info);  // base type
		bw.Write(pto.plat_uid);  // base type
		bw.Write(pto.account);  // base type
		// The JSON field travels as one length-prefixed string written by BinaryWriter.
		bw.Write(CJsonHelper.Save(pto.other_info));  // json type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_login_enter_game(BinaryReader br)
	{
		toc_login_enter_game pto;
		pto = new toc_login_enter_game();
		pto.playerid = br.ReadInt64();  // base type
		pto.server_time = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_login_enter_game(tos_base p, BinaryWriter bw)
	{
		tos_login_enter_game pto = p as tos_login_enter_game;
		Assert(pto != null, "null value: proto");
		bw.Write(65539);  // message type
		bw.Write(pto.id);  // base type
		bw.Write(pto.reserve);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_login_get_name(BinaryReader br)
	{
		toc_login_get_name pto;
		pto = new toc_login_get_name();
		pto.name = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_login_get_name(tos_base p, BinaryWriter bw)
	{
		tos_login_get_name pto = p as tos_login_get_name;
		Assert(pto != null, "null value: proto");
		bw.Write(65540);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_exe_lua(BinaryReader br)
	{
		toc_player_exe_lua pto;
		pto = new toc_player_exe_lua();
		pto.id = br.ReadInt32();  // base type
		pto.code = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_exe_lua(tos_base p, BinaryWriter bw)
	{
		tos_player_exe_lua pto = p as tos_player_exe_lua;
		Assert(pto != null, "null value: proto");
		bw.Write(131073);  // message type
		bw.Write(pto.id);  // base type
		bw.Write(pto.ok);  // base type
		bw.Write(pto.msg);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_ping(BinaryReader br)
	{
		toc_player_ping pto;
		pto = new toc_player_ping();
		pto.clientTime = br.ReadSingle();  // base type
		pto.serverTime = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_ping(tos_base p, BinaryWriter bw)
	{
		tos_player_ping pto = p as tos_player_ping;
		Assert(pto != null, "null value: proto");
		bw.Write(131074);  // message type
		bw.Write(pto.lastTime);  // base type
		bw.Write(pto.clientTime);  // base type
		// begin tos_player_ping.info
		{
			PingInfo v = pto.info;
			// Nested objects are written inline with no presence flag, so a null cannot be encoded
			// and fails here instead.
			Assert(v != null, "null value: proto.info");
			bw.Write(v.fps);  // base type
			bw.Write(v.delay);  // base type
			bw.Write(v.tcpPing);  // base type
			bw.Write(v.udpPing);  // base type
			bw.Write(v.serverPing);  // base type
			bw.Write(v.outPing);  // base type
		}
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_err_msg(BinaryReader br)
	{
		toc_player_err_msg pto;
		pto = new toc_player_err_msg();
		pto.proto_type = br.ReadString();  // base type
		pto.proto_key = br.ReadString();  // base type
		pto.err_msg = br.ReadString();  // base type
		pto.err_code = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_leave_game(tos_base p, BinaryWriter bw)
	{
		tos_player_leave_game pto = p as tos_player_leave_game;
		Assert(pto != null, "null value: proto");
		bw.Write(131076);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_start_match(BinaryReader br)
	{
		toc_player_start_match pto;
		pto = new toc_player_start_match();
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_start_match(tos_base p, BinaryWriter bw)
	{
		tos_player_start_match pto = p as tos_player_start_match;
		Assert(pto != null, "null value: proto");
		bw.Write(131077);  // message type
		bw.Write(pto.match_type);  // base type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_choose_camp(tos_base p, BinaryWriter bw)
	{
		tos_player_choose_camp pto = p as tos_player_choose_camp;
		Assert(pto != null, "null value: proto");
		bw.Write(131078);  // message type
		bw.Write(pto.typ);  // base type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_cancel_match(tos_base p, BinaryWriter bw)
	{
		tos_player_cancel_match pto = p as tos_player_cancel_match;
		Assert(pto != null, "null value: proto");
		bw.Write(131079);  // message type
		bw.Write(pto.match_type);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_response_match(BinaryReader br)
	{
		toc_player_response_match pto;
		pto = new toc_player_response_match();
		// begin toc_player_response_match.players
		{
			int sz1 = br.ReadUInt16();
			Player[] ary1 = new Player[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				Player elm1 = new Player();
				elm1.playerid = br.ReadInt64();  // base type
				elm1.camp = br.ReadInt32();  // base type
				elm1.hero_id = br.ReadInt32();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.status = br.ReadBoolean();  // base type
				elm1.skin_id = br.ReadInt32();  // base type
				elm1.icon = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.players = ary1;
		}
		pto.roomid = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_match_confirm(BinaryReader br)
	{
		toc_player_match_confirm pto;
		pto = new toc_player_match_confirm();
		pto.playerid = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_match_confirm(tos_base p, BinaryWriter bw)
	{
		tos_player_match_confirm pto = p as tos_player_match_confirm;
		Assert(pto != null, "null value: proto");
		bw.Write(131081);  // message type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.roomid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_over_match(BinaryReader br)
	{
		toc_player_over_match pto;
		pto = new toc_player_over_match();
		pto.playerid = br.ReadInt64();  // base type
		pto.name = br.ReadString();  // base type
		pto.over_typ = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_enter_ready(BinaryReader br)
	{
		toc_player_enter_ready pto;
		pto = new toc_player_enter_ready();
		// begin toc_player_enter_ready.players
		{
			int sz1 = br.ReadUInt16();
			Player[] ary1 = new Player[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				Player elm1 = new Player();
				elm1.playerid = br.ReadInt64();  // base type
				elm1.camp = br.ReadInt32();  // base type
				elm1.hero_id = br.ReadInt32();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.status = br.ReadBoolean();  // base type
				elm1.skin_id = br.ReadInt32();  // base type
				elm1.icon = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.players = ary1;
		}
		pto.roomid = br.ReadInt32();  // base type
		pto.sync_time = br.ReadInt32();  // base type
		pto.typ = br.ReadByte();  // base type
		pto.room_type = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_get_ready(BinaryReader br)
	{
		toc_player_get_ready pto;
		pto = new toc_player_get_ready();
		pto.playerid = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_get_ready(tos_base p, BinaryWriter bw)
	{
		tos_player_get_ready pto = p as tos_player_get_ready;
		Assert(pto != null, "null value: proto");
		bw.Write(131084);  // message type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.roomid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_cancel_ready(BinaryReader br)
	{
		toc_player_cancel_ready pto;
		pto = new toc_player_cancel_ready();
		pto.playerid = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_cancel_ready(tos_base p, BinaryWriter bw)
	{
		tos_player_cancel_ready pto = p as tos_player_cancel_ready;
		Assert(pto != null, "null value: proto");
		bw.Write(131085);  // message type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.roomid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_sync_time(BinaryReader br)
	{
		toc_player_sync_time pto;
		pto = new toc_player_sync_time();
		pto.typ = br.ReadInt32();  // base type
		pto.remain_time = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_system_open_state(BinaryReader br)
	{
		toc_player_system_open_state pto;
		pto = new toc_player_system_open_state();
		// If the loaded value is not a CDict, the as-cast leaves dict null instead of throwing.
		pto.dict = CJsonHelper.Load(br.ReadString()) as CDict;  // json type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_system_open_state(tos_base p, BinaryWriter bw)
	{
		tos_player_system_open_state pto = p as tos_player_system_open_state;
		Assert(pto != null, "null value: proto");
		bw.Write(131087);  // message type
		bw.Write(pto.platform_id);  // base type
		bw.Write(pto.channel_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_system_open_notify(BinaryReader br)
	{
		toc_player_system_open_notify pto;
		pto = new toc_player_system_open_notify();
		pto.dict = CJsonHelper.Load(br.ReadString()) as CDict;  // json type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_enter_battle(BinaryReader br)
	{
		toc_player_enter_battle pto;
		pto = new toc_player_enter_battle();
		pto.ip = br.ReadString();  // base type
		pto.port = br.ReadInt32();  // base type
		pto.token = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_start_loading(BinaryReader br)
	{
		toc_player_start_loading pto;
		pto = new toc_player_start_loading();
		// begin toc_player_start_loading.players
		{
			int sz1 = br.ReadUInt16();
			Player[] ary1 = new Player[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				Player elm1 = new Player();
				elm1.playerid = br.ReadInt64();  // base type
				elm1.camp = br.ReadInt32();  // base type
				elm1.hero_id = br.ReadInt32();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.status = br.ReadBoolean();  // base type
				elm1.skin_id = br.ReadInt32();  // base type
				elm1.icon = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.players = ary1;
		}
		pto.roomid = br.ReadInt32();  // base type
		pto.map_id = br.ReadString();  // base type
		pto.match_type = br.ReadString();  // base type
		pto.game_rule = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_loading_finish(BinaryReader br)
	{
		toc_player_loading_finish pto;
		pto = new toc_player_loading_finish();
		pto.playerid = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_loading_finish(tos_base p, BinaryWriter bw)
	{
		tos_player_loading_finish pto = p as tos_player_loading_finish;
		Assert(pto != null, "null value: proto");
		bw.Write(131091);  // message type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.roomid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_item_data(BinaryReader br)
	{
		toc_player_item_data pto;
		pto = new toc_player_item_data();
		// begin toc_player_item_data.item_bag
		{
			int sz1 = br.ReadUInt16();
			ItemBag[] ary1 = new ItemBag[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				ItemBag elm1 = new ItemBag();
				elm1.item_uid = br.ReadInt32();  // base type
				elm1.item_id = br.ReadInt32();  // base type
				elm1.item_cnt = br.ReadInt32();  // base type
				elm1.create_time = br.ReadUInt32();  // base type
				elm1.time_limit = br.ReadUInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.item_bag = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_item_data(tos_base p, BinaryWriter bw)
	{
		tos_player_item_data pto = p as tos_player_item_data;
		Assert(pto != null, "null value: proto");
		bw.Write(131092);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_new_item(BinaryReader br)
	{
		toc_player_new_item pto;
		pto = new toc_player_new_item();
		pto.item_uid = br.ReadInt32();  // base type
		pto.item_id = br.ReadInt32();  // base type
		pto.item_cnt = br.ReadInt32();  // base type
		pto.create_time = br.ReadUInt32();  // base type
		pto.time_limit = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_update_item(BinaryReader br)
	{
		toc_player_update_item pto;
		pto = new toc_player_update_item();
		pto.item_uid = br.ReadInt32();  // base type
		pto.item_id = br.ReadInt32();  // base type
		pto.item_cnt = br.ReadInt32();  // base type
		pto.create_time = br.ReadUInt32();  // base type
		pto.time_limit = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_del_item(BinaryReader br)
	{
		toc_player_del_item pto;
		pto = new toc_player_del_item();
		pto.item_uid = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_use_item(BinaryReader br)
	{
		toc_player_use_item pto;
		pto = new toc_player_use_item();
		pto.item_id = br.ReadInt32();  // base type
		pto.item_cnt = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_use_item(tos_base p, BinaryWriter bw)
	{
		tos_player_use_item pto = p as tos_player_use_item;
		Assert(pto != null, "null value: proto");
		bw.Write(131096);  // message type
		bw.Write(pto.item_uid);  // base type
		bw.Write(pto.item_cnt);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_sell_item(tos_base p, BinaryWriter bw)
	{
		tos_player_sell_item pto = p as tos_player_sell_item;
		Assert(pto != null, "null value: proto");
		bw.Write(131097);  // message type
		bw.Write(pto.item_uid);  // base type
		bw.Write(pto.item_cnt);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_player_data(BinaryReader br)
	{
		toc_player_player_data pto;
		pto = new toc_player_player_data();
		// begin toc_player_player_data.data
		{
			RoleData v = new RoleData();
			v.name = br.ReadString();  // base type
			v.icon = br.ReadInt32();  // base type
			v.sex = br.ReadInt32();  // base type
			v.level = br.ReadInt32();  // base type
			v.vip_level = br.ReadInt32();  // base type
			v.exp = br.ReadInt32();  // base type
			v.coin = br.ReadInt32();  // base type
			v.diamond = br.ReadInt32();  // base type
			v.vounch = br.ReadInt32();  // base type
			v.skill_point = br.ReadInt32();  // base type
			v.grade_survivor = br.ReadInt32();  // base type
			v.grade_killer = br.ReadInt32();  // base type
			v.grade_survivor_top = br.ReadInt32();  // base type
			v.grade_killer_top = br.ReadInt32();  // base type
			v.rank_survivor_king = br.ReadInt32();  // base type
			v.rank_killer_king = br.ReadInt32();  // base type
			pto.data = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_player_data(tos_base p, BinaryWriter bw)
	{
		tos_player_player_data pto = p as tos_player_player_data;
		Assert(pto != null, "null value: proto");
		bw.Write(131098);  // message type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_view_player(BinaryReader br)
	{
		toc_player_view_player pto;
		pto = new toc_player_view_player();
		pto.playerid = br.ReadInt64();  // base type
		pto.name = br.ReadString();  // base type
		pto.icon = br.ReadInt32();  // base type
		pto.sex = br.ReadInt32();  // base type
		pto.level = br.ReadInt32();  // base type
		pto.exp = br.ReadInt32();  // base type
		pto.vip_level = br.ReadInt32();  // base type
		// begin toc_player_view_player.careerDatas
		{
			int sz1 = br.ReadUInt16();
			CareerData[] ary1 = new CareerData[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				CareerData elm1 = new CareerData();
				elm1.game_mode = br.ReadString();  // base type
				elm1.game_season = br.ReadInt32();  // base type
				elm1.killer_count = br.ReadInt32();  // base type
				elm1.survivor_count = br.ReadInt32();  // base type
				elm1.Target = br.ReadInt32();  // base type
				elm1.Explore = br.ReadInt32();  // base type
				elm1.Cooperation = br.ReadInt32();  // base type
				elm1.Brave = br.ReadInt32();  // base type
				elm1.Cruel = br.ReadInt32();  // base type
				elm1.Break = br.ReadInt32();  // base type
				elm1.Hunt = br.ReadInt32();  // base type
				elm1.Kill = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.careerDatas = ary1;
		}
		pto.rank_killer = br.ReadUInt32();  // base type
		pto.rank_survivor = br.ReadUInt32();  // base type
		pto.rank_killer_top = br.ReadUInt32();  // base type
		pto.rank_survivor_top = br.ReadUInt32();  // base type
		pto.rank_killer_king = br.ReadUInt32();  // base type
		pto.rank_survivor_king = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_view_player(tos_base p, BinaryWriter bw)
	{
		tos_player_view_player pto = p as tos_player_view_player;
		Assert(pto != null, "null value: proto");
		bw.Write(131099);  // message type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_gm(BinaryReader br)
	{
		toc_player_gm pto;
		pto = new toc_player_gm();
		// begin toc_player_gm.list
		{
			int sz1 = br.ReadUInt16();
			toc_player_gm.gm_def[] ary1 = new toc_player_gm.gm_def[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				toc_player_gm.gm_def elm1 = new toc_player_gm.gm_def();
				elm1.name = br.ReadString();  // base type
				// begin toc_player_gm.gm_def.cmds
				{
					// The inner count is read separately for each element, so the element sizes
					// vary with their own lists.
					int sz2 = br.ReadUInt16();
					string[] ary2 = new string[sz2];
					for(int idx2 = 0; idx2 < sz2; ++idx2)
					{
						ary2[idx2] = br.ReadString();  // base type
					}
					elm1.cmds = ary2;
				}
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_gm(tos_base p, BinaryWriter bw)
	{
		tos_player_gm pto = p as tos_player_gm;
		Assert(pto != null, "null value: proto");
		bw.Write(131100);  // message type
		bw.Write(pto.name);  // base type
		bw.Write(pto.cmd);  // base type
		bw.Write(pto.arg);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_player_attribute(BinaryReader br)
	{
		toc_player_player_attribute pto;
		pto = new toc_player_player_attribute();
		pto.key = br.ReadString();  // base type
		pto.val = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_hero_data(BinaryReader br)
	{
		toc_player_hero_data pto;
		pto = new toc_player_hero_data();
		// begin toc_player_hero_data.list
		{
			int sz1 = br.ReadUInt16();
			HeroData[] ary1 = new HeroData[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				HeroData elm1 = new HeroData();
				elm1.heroid = br.ReadInt32();  // base type
				elm1.camp = br.ReadInt32();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.exp = br.ReadInt32();  // base type
				elm1.inherit_skill = br.ReadInt32();  // base type
				elm1.ability_id = br.ReadInt32();  // base type
				elm1.skin_id = br.ReadInt32();  // base type
				// begin toc_player_hero_data.list.skill_list
				{
					int sz2 = br.ReadUInt16();
					HeroSkill[] ary2 = new HeroSkill[sz2];
					for(int idx2 = 0; idx2 < sz2; ++idx2)
					{
						HeroSkill elm2 = new HeroSkill();
						elm2.index = br.ReadInt32();  // base type
						elm2.skillid = br.ReadInt32();  // base type
						elm2.cur_level = br.ReadInt32();  // base type
						elm2.status = br.ReadInt32();  // base type
						elm2.total_level = br.ReadInt32();  // base type
						elm2.unlock_lvl = br.ReadInt32();  // base type
						ary2[idx2] = elm2;
					}
					elm1.skill_list = ary2;
				}
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_hero_upskill(BinaryReader br)
	{
		toc_player_hero_upskill pto;
		pto = new toc_player_hero_upskill();
		pto.heroid = br.ReadInt32();  // base type
		// begin toc_player_hero_upskill.skill
		{
			HeroSkill v = new HeroSkill();
			v.index = br.ReadInt32();  // base type
			v.skillid = br.ReadInt32();  // base type
			v.cur_level = br.ReadInt32();  // base type
			v.status = br.ReadInt32();  // base type
			v.total_level = br.ReadInt32();  // base type
			v.unlock_lvl = br.ReadInt32();  // base type
			pto.skill = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_hero_upskill(tos_base p, BinaryWriter bw)
	{
		tos_player_hero_upskill pto = p as tos_player_hero_upskill;
		Assert(pto != null, "null value: proto");
		bw.Write(131103);  // message type
		bw.Write(pto.heroid);  // base type
		bw.Write(pto.skill_index);  // base type
		bw.Write(pto.cur_skillid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_hero_equip_inherit(BinaryReader br)
	{
		toc_player_hero_equip_inherit pto;
		pto = new toc_player_hero_equip_inherit();
		pto.heroid = br.ReadInt32();  // base type
		pto.skillid = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_hero_equip_inherit(tos_base p, BinaryWriter bw)
	{
		tos_player_hero_equip_inherit pto = p as tos_player_hero_equip_inherit;
		Assert(pto != null, "null value: proto");
		bw.Write(131104);  // message type
		bw.Write(pto.heroid);  // base type
		bw.Write(pto.skillid);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_hero_attribute(BinaryReader br)
	{
		toc_player_hero_attribute pto;
		pto = new toc_player_hero_attribute();
		pto.heroid = br.ReadInt32();  // base type
		pto.key = br.ReadString();  // base type
		pto.val = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_fight_reconnect(tos_base p, BinaryWriter bw)
	{
		tos_player_fight_reconnect pto = p as tos_player_fight_reconnect;
		Assert(pto != null, "null value: proto");
		bw.Write(131106);  // message type
		bw.Write(pto.reconnect);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_in_fight(BinaryReader br)
	{
		toc_player_in_fight pto;
		pto = new toc_player_in_fight();
		pto.fight = br.ReadBoolean();  // base type
		pto.roomid = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_history_record(BinaryReader br)
	{
		toc_player_history_record pto;
		pto = new toc_player_history_record();
		// begin toc_player_history_record.list
		{
			int sz1 = br.ReadUInt16();
			GameRecord[] ary1 = new GameRecord[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				GameRecord elm1 = new GameRecord();
				// begin toc_player_history_record.list.game_record
				{
					int sz2 = br.ReadUInt16();
					PlayerRecord[] ary2 = new PlayerRecord[sz2];
					for(int idx2 = 0; idx2 < sz2; ++idx2)
					{
						PlayerRecord elm2 = new PlayerRecord();
						elm2.playerid = br.ReadInt64();  // base type
						elm2.heroid = br.ReadInt32();  // base type
						elm2.win_lose = br.ReadInt32();  // base type
						elm2.status = br.ReadInt32();  // base type
						elm2.score = br.ReadInt32();  // base type
						elm2.skillid = br.ReadInt32();  // base type
						elm2.itemid = br.ReadInt32();  // base type
						elm2.time = br.ReadInt32();  // base type
						ary2[idx2] = elm2;
					}
					elm1.game_record = ary2;
				}
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_history_record(tos_base p, BinaryWriter bw)
	{
		tos_player_history_record pto = p as tos_player_history_record;
		Assert(pto != null, "null value: proto");
		bw.Write(131108);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_mail_list(BinaryReader br)
	{
		toc_player_mail_list pto;
		pto = new toc_player_mail_list();
		pto.page = br.ReadInt32();  // base type
		pto.total_number = br.ReadInt32();  // base type
		// begin toc_player_mail_list.list
		{
			int sz1 = br.ReadUInt16();
			Mail[] ary1 = new Mail[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				Mail elm1 = new Mail();
				elm1.mail_id = br.ReadInt32();  // base type
				elm1.from_id = br.ReadInt64();  // base type
				elm1.from_name = br.ReadString();  // base type
				elm1.title = br.ReadString();  // base type
				elm1.content = br.ReadString();  // base type
				// begin toc_player_mail_list.list.attachment
				{
					int sz2 = br.ReadUInt16();
					Attachment[] ary2 = new Attachment[sz2];
					for(int idx2 = 0; idx2 < sz2; ++idx2)
					{
						Attachment elm2 = new Attachment();
						elm2.item_id = br.ReadInt32();  // base type
						elm2.item_cnt = br.ReadInt32();  // base type
						elm2.days = br.ReadInt32();  // base type
						ary2[idx2] = elm2;
					}
					elm1.attachment = ary2;
				}
				elm1.create_time = br.ReadInt32();  // base type
				elm1.reason = br.ReadInt32();  // base type
				elm1.is_read = br.ReadBoolean();  // base type
				elm1.is_take = br.ReadBoolean();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_mail_list(tos_base p, BinaryWriter bw)
	{
		tos_player_mail_list pto = p as tos_player_mail_list;
		Assert(pto != null, "null value: proto");
		bw.Write(131109);  // message type
		bw.Write(pto.page);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_take_mail(BinaryReader br)
	{
		toc_player_take_mail pto;
		pto = new toc_player_take_mail();
		// begin toc_player_take_mail.mail
		{
			Mail v = new Mail();
			v.mail_id = br.ReadInt32();  // base type
			v.from_id = br.ReadInt64();  // base type
			v.from_name = br.ReadString();  // base type
			v.title = br.ReadString();  // base type
			v.content = br.ReadString();  // base type
			// begin toc_player_take_mail.mail.attachment
			{
				int sz1 = br.ReadUInt16();
				Attachment[] ary1 = new Attachment[sz1];
				for(int idx1 = 0; idx1 < sz1; ++idx1)
				{
					Attachment elm1 = new Attachment();
					elm1.item_id = br.ReadInt32();  // base type
					elm1.item_cnt = br.ReadInt32();  // base type
					elm1.days = br.ReadInt32();  // base type
					ary1[idx1] = elm1;
				}
				v.attachment = ary1;
			}
			v.create_time = br.ReadInt32();  // base type
			v.reason = br.ReadInt32();  // base type
			v.is_read = br.ReadBoolean();  // base type
			v.is_take = br.ReadBoolean();  // base type
			pto.mail = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_take_mail(tos_base p, BinaryWriter bw)
	{
		tos_player_take_mail pto = p as tos_player_take_mail;
		Assert(pto != null, "null value: proto");
		bw.Write(131110);  // message type
		bw.Write(pto.mail_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_take_all_mail(BinaryReader br)
	{
		toc_player_take_all_mail pto;
		pto = new toc_player_take_all_mail();
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_take_all_mail(tos_base p, BinaryWriter bw)
	{
		tos_player_take_all_mail pto = p as tos_player_take_all_mail;
		Assert(pto != null, "null value: proto");
		bw.Write(131111);  // message type
		bw.Write(pto.mail_type);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_read_mail(BinaryReader br)
	{
		toc_player_read_mail pto;
		pto = new toc_player_read_mail();
		// begin toc_player_read_mail.mail
		{
			Mail v = new Mail();
			v.mail_id = br.ReadInt32();  // base type
			v.from_id = br.ReadInt64();  // base type
			v.from_name = br.ReadString();  // base type
			v.title = br.ReadString();  // base type
			v.content = br.ReadString();  // base type
			// begin toc_player_read_mail.mail.attachment
			{
				int sz1 = br.ReadUInt16();
				Attachment[] ary1 = new Attachment[sz1];
				for(int idx1 = 0; idx1 < sz1; ++idx1)
				{
					Attachment elm1 = new Attachment();
					elm1.item_id = br.ReadInt32();  // base type
					elm1.item_cnt = br.ReadInt32();  // base type
					elm1.days = br.ReadInt32();  // base type
					ary1[idx1] = elm1;
				}
				v.attachment = ary1;
			}
			v.create_time = br.ReadInt32();  // base type
			v.reason = br.ReadInt32();  // base type
			v.is_read = br.ReadBoolean();  // base type
			v.is_take = br.ReadBoolean();  // base type
			pto.mail = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_read_mail(tos_base p, BinaryWriter bw)
	{
		tos_player_read_mail pto = p as tos_player_read_mail;
		Assert(pto != null, "null value: proto");
		bw.Write(131112);  // message type
		bw.Write(pto.mail_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_del_mail(BinaryReader br)
	{
		toc_player_del_mail pto;
		pto = new toc_player_del_mail();
		pto.mail_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_del_mail(tos_base p, BinaryWriter bw)
	{
		tos_player_del_mail pto = p as tos_player_del_mail;
		Assert(pto != null, "null value: proto");
		bw.Write(131113);  // message type
		bw.Write(pto.mail_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_del_all_mail(tos_base p, BinaryWriter bw)
	{
		tos_player_del_all_mail pto = p as tos_player_del_all_mail;
		Assert(pto != null, "null value: proto");
		bw.Write(131114);  // message type
		bw.Write(pto.mail_type);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_new_mail(BinaryReader br)
	{
		toc_player_new_mail pto;
		pto = new toc_player_new_mail();
		// begin toc_player_new_mail.mail
		{
			Mail v = new Mail();
			v.mail_id = br.ReadInt32();  // base type
			v.from_id = br.ReadInt64();  // base type
			v.from_name = br.ReadString();  // base type
			v.title = br.ReadString();  // base type
			v.content = br.ReadString();  // base type
			// begin toc_player_new_mail.mail.attachment
			{
				int sz1 = br.ReadUInt16();
				Attachment[] ary1 = new Attachment[sz1];
				for(int idx1 = 0; idx1 < sz1; ++idx1)
				{
					Attachment elm1 = new Attachment();
					elm1.item_id = br.ReadInt32();  // base type
					elm1.item_cnt = br.ReadInt32();  // base type
					elm1.days = br.ReadInt32();  // base type
					ary1[idx1] = elm1;
				}
				v.attachment = ary1;
			}
			v.create_time = br.ReadInt32();  // base type
			v.reason = br.ReadInt32();  // base type
			v.is_read = br.ReadBoolean();  // base type
			v.is_take = br.ReadBoolean();  // base type
			pto.mail = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_use_exchange_code(BinaryReader br)
	{
		toc_player_use_exchange_code pto;
		pto = new toc_player_use_exchange_code();
		pto.exchange_code = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_use_exchange_code(tos_base p, BinaryWriter bw)
	{
		tos_player_use_exchange_code pto = p as tos_player_use_exchange_code;
		Assert(pto != null, "null value: proto");
		bw.Write(131116);  // message type
		bw.Write(pto.exchange_code);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_notice(BinaryReader br)
	{
		toc_player_notice pto;
		pto = new toc_player_notice();
		pto.msg = br.ReadString();  // base type
		pto.type = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_complain(tos_base p, BinaryWriter bw)
	{
		tos_player_complain pto = p as tos_player_complain;
		Assert(pto != null, "null value: proto");
		bw.Write(131118);  // message type
		bw.Write(pto.complain_type);  // base type
		bw.Write(pto.content);  // base type
		bw.Write(pto.url);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_choose_hero(BinaryReader br)
	{
		toc_player_choose_hero pto;
		pto = new toc_player_choose_hero();
		pto.player_id = br.ReadInt64();  // base type
		pto.hero_id = br.ReadInt32();  // base type
		pto.skin_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_choose_hero(tos_base p, BinaryWriter bw)
	{
		tos_player_choose_hero pto = p as tos_player_choose_hero;
		Assert(pto != null, "null value: proto");
		bw.Write(131119);  // message type
		bw.Write(pto.room_id);  // base type
		bw.Write(pto.hero_id);  // base type
		bw.Write(pto.skin_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_server_value(BinaryReader br)
	{
		toc_player_server_value pto;
		pto = new toc_player_server_value();
		pto.dict = CJsonHelper.Load(br.ReadString()) as CDict;  // json type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_client_value(BinaryReader br)
	{
		toc_player_client_value pto;
		pto = new toc_player_client_value();
		pto.dict = CJsonHelper.Load(br.ReadString()) as CDict;  // json type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_client_value_update(tos_base p, BinaryWriter bw)
	{
		tos_player_client_value_update pto = p as tos_player_client_value_update;
		Assert(pto != null, "null value: proto");
		bw.Write(131122);  // message type
		bw.Write(CJsonHelper.Save(pto.dict));  // json type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_chat(tos_base p, BinaryWriter bw)
	{
		tos_player_chat pto = p as tos_player_chat;
		Assert(pto != null, "null value: proto");
		bw.Write(131123);  // message type
		bw.Write(pto.channel);  // base type
		bw.Write(pto.msg);  // base type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.log_type);  // base type
		// begin tos_player_chat.other_info
		{
			ChatOtherInfo v = pto.other_info;
			Assert(v != null, "null value: proto.other_info");
			bw.Write(v.vcode);  // base type
			bw.Write(v.vtime);  // base type
		}
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_chat_msg(BinaryReader br)
	{
		toc_player_chat_msg pto;
		pto = new toc_player_chat_msg();
		pto.channel = br.ReadInt32();  // base type
		pto.from = br.ReadInt64();  // base type
		pto.msg = br.ReadString();  // base type
		// begin toc_player_chat_msg.info
		{
			ChatPlayerInfo v = new ChatPlayerInfo();
			v.name = br.ReadString();  // base type
			v.icon = br.ReadInt32();  // base type
			v.level = br.ReadInt32();  // base type
			v.rank = br.ReadUInt32();  // base type
			v.rank_king = br.ReadUInt32();  // base type
			pto.info = v;
		}
		// begin toc_player_chat_msg.other_info
		{
			ChatOtherInfo v = new ChatOtherInfo();
			v.vcode = br.ReadString();  // base type
			v.vtime = br.ReadSingle();  // base type
			pto.other_info = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_offline_chat_msg(BinaryReader br)
	{
		toc_player_offline_chat_msg pto;
		pto = new toc_player_offline_chat_msg();
		// begin toc_player_offline_chat_msg.list
		{
			int sz1 = br.ReadUInt16();
			toc_player_offline_chat_msg.OfflineMsg[] ary1 = new toc_player_offline_chat_msg.OfflineMsg[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				toc_player_offline_chat_msg.OfflineMsg elm1 = new toc_player_offline_chat_msg.OfflineMsg();
				elm1.channel = br.ReadInt32();  // base type
				elm1.from = br.ReadInt64();  // base type
				elm1.msg = br.ReadString();  // base type
				elm1.time = br.ReadInt32();  // base type
				// begin toc_player_offline_chat_msg.list.info
				{
					ChatPlayerInfo v = new ChatPlayerInfo();
					v.name = br.ReadString();  // base type
					v.icon = br.ReadInt32();  // base type
					v.level = br.ReadInt32();  // base type
					v.rank = br.ReadUInt32();  // base type
					v.rank_king = br.ReadUInt32();  // base type
					elm1.info = v;
				}
				// begin toc_player_offline_chat_msg.list.other_info
				{
					ChatOtherInfo v = new ChatOtherInfo();
					v.vcode = br.ReadString();  // base type
					v.vtime = br.ReadSingle();  // base type
					elm1.other_info = v;
				}
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_view_chat_msg_cache(tos_base p, BinaryWriter bw)
	{
		tos_player_view_chat_msg_cache pto = p as tos_player_view_chat_msg_cache;
		Assert(pto != null, "null value: proto");
		bw.Write(131126);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_comfirm_offline_msg(tos_base p, BinaryWriter bw)
	{
		tos_player_comfirm_offline_msg pto = p as tos_player_comfirm_offline_msg;
		Assert(pto != null, "null value: proto");
		bw.Write(131127);  // message type
		bw.Write(pto.send_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_signin_data(BinaryReader br)
	{
		toc_player_signin_data pto;
		pto = new toc_player_signin_data();
		// begin toc_player_signin_data.daily_signin
		{
			SigninData v = new SigninData();
			// begin toc_player_signin_data.daily_signin.days
			{
				int sz1 = br.ReadUInt16();
				int[] ary1 = new int[sz1];
				for(int idx1 = 0; idx1 < sz1; ++idx1)
				{
					ary1[idx1] = br.ReadInt32();  // base type
				}
				v.days = ary1;
			}
			v.curDay = br.ReadInt32();  // base type
			v.canSignin = br.ReadBoolean();  // base type
			v.startTime = br.ReadInt32();  // base type
			v.endTime = br.ReadInt32();  // base type
			pto.daily_signin = v;
		}
		// begin toc_player_signin_data.newbie_signin
		{
			SigninData v = new SigninData();
			// begin toc_player_signin_data.newbie_signin.days
			{
				int sz1 = br.ReadUInt16();
				int[] ary1 = new int[sz1];
				for(int idx1 = 0; idx1 < sz1; ++idx1)
				{
					ary1[idx1] = br.ReadInt32();  // base type
				}
				v.days = ary1;
			}
			v.curDay = br.ReadInt32();  // base type
			v.canSignin = br.ReadBoolean();  // base type
			v.startTime = br.ReadInt32();  // base type
			v.endTime = br.ReadInt32();  // base type
			pto.newbie_signin = v;
		}
		// begin toc_player_signin_data.month_reward
		{
			int sz1 = br.ReadUInt16();
			int[] ary1 = new int[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				ary1[idx1] = br.ReadInt32();  // base type
			}
			pto.month_reward = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_signin_data(tos_base p, BinaryWriter bw)
	{
		tos_player_signin_data pto = p as tos_player_signin_data;
		Assert(pto != null, "null value: proto");
		bw.Write(131128);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_daily_signin(BinaryReader br)
	{
		toc_player_daily_signin pto;
		pto = new toc_player_daily_signin();
		pto.index = br.ReadInt32();  // base type
		// begin toc_player_daily_signin.data
		{
			SigninData v = new SigninData();
			// begin toc_player_daily_signin.data.days
			{
				int sz1 = br.ReadUInt16();
				int[] ary1 = new int[sz1];
				for(int idx1 = 0; idx1 < sz1; ++idx1)
				{
					ary1[idx1] = br.ReadInt32();  // base type
				}
				v.days = ary1;
			}
			v.curDay = br.ReadInt32();  // base type
			v.canSignin = br.ReadBoolean();  // base type
			v.startTime = br.ReadInt32();  // base type
			v.endTime = br.ReadInt32();  // base type
			pto.data = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_daily_signin(tos_base p, BinaryWriter bw)
	{
		tos_player_daily_signin pto = p as tos_player_daily_signin;
		Assert(pto != null, "null value: proto");
		bw.Write(131129);  // message type
		bw.Write(pto.index);  // base type
		bw.Write(pto.isResign);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_newbie_signin(BinaryReader br)
	{
		toc_player_newbie_signin pto;
		pto = new toc_player_newbie_signin();
		pto.index = br.ReadInt32();  // base type
		// begin toc_player_newbie_signin.data
		{
			SigninData v = new SigninData();
			// begin toc_player_newbie_signin.data.days
			{
				int sz1 = br.ReadUInt16();
				int[] ary1 = new int[sz1];
				for(int idx1 = 0; idx1 < sz1; ++idx1)
				{
					ary1[idx1] = br.ReadInt32();  // base type
				}
				v.days = ary1;
			}
			v.curDay = br.ReadInt32();  // base type
			v.canSignin = br.ReadBoolean();  // base type
			v.startTime = br.ReadInt32();  // base type
			v.endTime = br.ReadInt32();  // base type
			pto.data = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_newbie_signin(tos_base p, BinaryWriter bw)
	{
		tos_player_newbie_signin pto = p as tos_player_newbie_signin;
		Assert(pto != null, "null value: proto");
		bw.Write(131130);  // message type
		bw.Write(pto.index);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_daily_signin_reward(BinaryReader br)
	{
		toc_player_daily_signin_reward pto;
		pto = new toc_player_daily_signin_reward();
		pto.index = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_daily_signin_reward(tos_base p, BinaryWriter bw)
	{
		tos_player_daily_signin_reward pto = p as tos_player_daily_signin_reward;
		Assert(pto != null, "null value: proto");
		bw.Write(131131);  // message type
		bw.Write(pto.index);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_invite(tos_base p, BinaryWriter bw)
	{
		tos_player_invite pto = p as tos_player_invite;
		Assert(pto != null, "null value: proto");
		bw.Write(131132);  // message type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.guest_id);  // base type
		bw.Write(pto.game_rule);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_be_invited(BinaryReader br)
	{
		toc_player_be_invited pto;
		pto = new toc_player_be_invited();
		pto.camp = br.ReadInt32();  // base type
		// begin toc_player_be_invited.player
		{
			TeamPlayer v = new TeamPlayer();
			v.playerid = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.icon = br.ReadInt32();  // base type
			v.level = br.ReadInt32();  // base type
			pto.player = v;
		}
		pto.game_rule = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_reply_invite(BinaryReader br)
	{
		toc_player_reply_invite pto;
		pto = new toc_player_reply_invite();
		pto.guest_id = br.ReadInt64();  // base type
		pto.ret = br.ReadInt32();  // base type
		pto.name = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_reply_invite(tos_base p, BinaryWriter bw)
	{
		tos_player_reply_invite pto = p as tos_player_reply_invite;
		Assert(pto != null, "null value: proto");
		bw.Write(131134);  // message type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.host_id);  // base type
		bw.Write(pto.ret);  // base type
		bw.Write(pto.shield);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_join_team(BinaryReader br)
	{
		toc_player_join_team pto;
		pto = new toc_player_join_team();
		pto.team_id = br.ReadInt32();  // base type
		pto.leader_id = br.ReadInt64();  // base type
		// begin toc_player_join_team.player
		{
			TeamPlayer v = new TeamPlayer();
			v.playerid = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.icon = br.ReadInt32();  // base type
			v.level = br.ReadInt32();  // base type
			pto.player = v;
		}
		pto.camp = br.ReadInt32();  // base type
		pto.game_rule = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_team_info(BinaryReader br)
	{
		toc_player_team_info pto;
		pto = new toc_player_team_info();
		pto.leader_id = br.ReadInt64();  // base type
		// begin toc_player_team_info.players
		{
			int sz1 = br.ReadUInt16();
			TeamPlayer[] ary1 = new TeamPlayer[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				TeamPlayer elm1 = new TeamPlayer();
				elm1.playerid = br.ReadInt64();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.icon = br.ReadInt32();  // base type
				elm1.level = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.players = ary1;
		}
		pto.camp = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_leave_team(BinaryReader br)
	{
		toc_player_leave_team pto;
		pto = new toc_player_leave_team();
		pto.playerid = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_leave_team(tos_base p, BinaryWriter bw)
	{
		tos_player_leave_team pto = p as tos_player_leave_team;
		Assert(pto != null, "null value: proto");
		bw.Write(131137);  // message type
		bw.Write(pto.team_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_transfer_leader(BinaryReader br)
	{
		toc_player_transfer_leader pto;
		pto = new toc_player_transfer_leader();
		pto.to_id = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_transfer_leader(tos_base p, BinaryWriter bw)
	{
		tos_player_transfer_leader pto = p as tos_player_transfer_leader;
		Assert(pto != null, "null value: proto");
		bw.Write(131138);  // message type
		bw.Write(pto.team_id);  // base type
		bw.Write(pto.to_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_remove_teammate(tos_base p, BinaryWriter bw)
	{
		tos_player_remove_teammate pto = p as tos_player_remove_teammate;
		Assert(pto != null, "null value: proto");
		bw.Write(131139);  // message type
		bw.Write(pto.team_id);  // base type
		bw.Write(pto.remove_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_change_camp(BinaryReader br)
	{
		toc_player_change_camp pto;
		pto = new toc_player_change_camp();
		pto.new_camp = br.ReadInt32();  // base type
		pto.ret = br.ReadBoolean();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_change_camp(tos_base p, BinaryWriter bw)
	{
		tos_player_change_camp pto = p as tos_player_change_camp;
		Assert(pto != null, "null value: proto");
		bw.Write(131140);  // message type
		bw.Write(pto.new_camp);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_apply_enter_team(BinaryReader br)
	{
		toc_player_apply_enter_team pto;
		pto = new toc_player_apply_enter_team();
		// begin toc_player_apply_enter_team.player
		{
			TeamPlayer v = new TeamPlayer();
			v.playerid = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.icon = br.ReadInt32();  // base type
			v.level = br.ReadInt32();  // base type
			pto.player = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_apply_enter_team(tos_base p, BinaryWriter bw)
	{
		tos_player_apply_enter_team pto = p as tos_player_apply_enter_team;
		Assert(pto != null, "null value: proto");
		bw.Write(131141);  // message type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.team_id);  // base type
		bw.Write(pto.game_rule);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_reply_apply(BinaryReader br)
	{
		toc_player_reply_apply pto;
		pto = new toc_player_reply_apply();
		pto.playerid = br.ReadInt64();  // base type
		pto.ret = br.ReadInt32();  // base type
		pto.camp = br.ReadInt32();  // base type
		pto.name = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_reply_apply(tos_base p, BinaryWriter bw)
	{
		tos_player_reply_apply pto = p as tos_player_reply_apply;
		Assert(pto != null, "null value: proto");
		bw.Write(131142);  // message type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.team_id);  // base type
		bw.Write(pto.ret);  // base type
		bw.Write(pto.shield);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_mission_data(BinaryReader br)
	{
		toc_player_mission_data pto;
		pto = new toc_player_mission_data();
		// begin toc_player_mission_data.missions
		{
			int sz1 = br.ReadUInt16();
			p_mission_data_toc[] ary1 = new p_mission_data_toc[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				p_mission_data_toc elm1 = new p_mission_data_toc();
				elm1.id = br.ReadInt32();  // base type
				elm1.status = br.ReadInt32();  // base type
				elm1.progress = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.missions = ary1;
		}
		// begin toc_player_mission_data.finished_missions
		{
			int sz1 = br.ReadUInt16();
			int[] ary1 = new int[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				ary1[idx1] = br.ReadInt32();  // base type
			}
			pto.finished_missions = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_mission_data(tos_base p, BinaryWriter bw)
	{
		tos_player_mission_data pto = p as tos_player_mission_data;
		Assert(pto != null, "null value: proto");
		bw.Write(131143);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_modify_mission(BinaryReader br)
	{
		toc_player_modify_mission pto;
		pto = new toc_player_modify_mission();
		pto.type = br.ReadString();  // base type
		// begin toc_player_modify_mission.mission
		{
			p_mission_data_toc v = new p_mission_data_toc();
			v.id = br.ReadInt32();  // base type
			v.status = br.ReadInt32();  // base type
			v.progress = br.ReadInt32();  // base type
			pto.mission = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_get_mission_reward(BinaryReader br)
	{
		toc_player_get_mission_reward pto;
		pto = new toc_player_get_mission_reward();
		pto.mission_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_get_mission_reward(tos_base p, BinaryWriter bw)
	{
		tos_player_get_mission_reward pto = p as tos_player_get_mission_reward;
		Assert(pto != null, "null value: proto");
		bw.Write(131145);  // message type
		bw.Write(pto.mission_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_weekly_mission_activity(BinaryReader br)
	{
		toc_player_weekly_mission_activity pto;
		pto = new toc_player_weekly_mission_activity();
		pto.weekly_activity = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_weekly_mission_activity(tos_base p, BinaryWriter bw)
	{
		tos_player_weekly_mission_activity pto = p as tos_player_weekly_mission_activity;
		Assert(pto != null, "null value: proto");
		bw.Write(131146);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_daily_mission_activity(BinaryReader br)
	{
		toc_player_daily_mission_activity pto;
		pto = new toc_player_daily_mission_activity();
		pto.daily_activity = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_daily_mission_activity(tos_base p, BinaryWriter bw)
	{
		tos_player_daily_mission_activity pto = p as tos_player_daily_mission_activity;
		Assert(pto != null, "null value: proto");
		bw.Write(131147);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_ability_info(BinaryReader br)
	{
		toc_player_ability_info pto;
		pto = new toc_player_ability_info();
		// begin toc_player_ability_info.abilitys
		{
			int sz1 = br.ReadUInt16();
			int[] ary1 = new int[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				ary1[idx1] = br.ReadInt32();  // base type
			}
			pto.abilitys = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_ability_info(tos_base p, BinaryWriter bw)
	{
		tos_player_ability_info pto = p as tos_player_ability_info;
		Assert(pto != null, "null value: proto");
		bw.Write(131148);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_choose_ability(BinaryReader br)
	{
		toc_player_choose_ability pto;
		pto = new toc_player_choose_ability();
		pto.hero_id = br.ReadInt32();  // base type
		pto.ability_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_choose_ability(tos_base p, BinaryWriter bw)
	{
		tos_player_choose_ability pto = p as tos_player_choose_ability;
		Assert(pto != null, "null value: proto");
		bw.Write(131149);  // message type
		bw.Write(pto.hero_id);  // base type
		bw.Write(pto.ability_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_unlock_ability(BinaryReader br)
	{
		toc_player_unlock_ability pto;
		pto = new toc_player_unlock_ability();
		// begin toc_player_unlock_ability.unlock_abilitys
		{
			int sz1 = br.ReadUInt16();
			int[] ary1 = new int[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				ary1[idx1] = br.ReadInt32();  // base type
			}
			pto.unlock_abilitys = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_notice_obtain_items(BinaryReader br)
	{
		toc_player_notice_obtain_items pto;
		pto = new toc_player_notice_obtain_items();
		// begin toc_player_notice_obtain_items.item_list
		{
			int sz1 = br.ReadUInt16();
			Attachment[] ary1 = new Attachment[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				Attachment elm1 = new Attachment();
				elm1.item_id = br.ReadInt32();  // base type
				elm1.item_cnt = br.ReadInt32();  // base type
				elm1.days = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.item_list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_leave_settle(tos_base p, BinaryWriter bw)
	{
		tos_player_leave_settle pto = p as tos_player_leave_settle;
		Assert(pto != null, "null value: proto");
		bw.Write(131152);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_mall_buy_item(BinaryReader br)
	{
		toc_player_mall_buy_item pto;
		pto = new toc_player_mall_buy_item();
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_mall_buy_item(tos_base p, BinaryWriter bw)
	{
		tos_player_mall_buy_item pto = p as tos_player_mall_buy_item;
		Assert(pto != null, "null value: proto");
		bw.Write(131153);  // message type
		bw.Write(pto.mall_id);  // base type
		bw.Write(pto.cnt);  // base type
		bw.Write(pto.money_type);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_choose_skin(BinaryReader br)
	{
		toc_player_choose_skin pto;
		pto = new toc_player_choose_skin();
		pto.hero_id = br.ReadInt32();  // base type
		pto.skin_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_choose_skin(tos_base p, BinaryWriter bw)
	{
		tos_player_choose_skin pto = p as tos_player_choose_skin;
		Assert(pto != null, "null value: proto");
		bw.Write(131154);  // message type
		bw.Write(pto.hero_id);  // base type
		bw.Write(pto.skin_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_mall_record(BinaryReader br)
	{
		toc_player_mall_record pto;
		pto = new toc_player_mall_record();
		// begin toc_player_mall_record.list
		{
			int sz1 = br.ReadUInt16();
			MallRecord[] ary1 = new MallRecord[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				MallRecord elm1 = new MallRecord();
				elm1.mall_id = br.ReadInt32();  // base type
				elm1.buy_cnt = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_mall_send(BinaryReader br)
	{
		toc_player_mall_send pto;
		pto = new toc_player_mall_send();
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_mall_send(tos_base p, BinaryWriter bw)
	{
		tos_player_mall_send pto = p as tos_player_mall_send;
		Assert(pto != null, "null value: proto");
		bw.Write(131156);  // message type
		bw.Write(pto.friend_id);  // base type
		bw.Write(pto.mall_id);  // base type
		bw.Write(pto.cnt);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_check_fight(BinaryReader br)
	{
		toc_player_check_fight pto;
		pto = new toc_player_check_fight();
		pto.fight_over = br.ReadBoolean();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_check_fight(tos_base p, BinaryWriter bw)
	{
		tos_player_check_fight pto = p as tos_player_check_fight;
		Assert(pto != null, "null value: proto");
		bw.Write(131157);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_log_event(tos_base p, BinaryWriter bw)
	{
		tos_player_log_event pto = p as tos_player_log_event;
		Assert(pto != null, "null value: proto");
		bw.Write(131158);  // message type
		bw.Write(pto.event_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_kickout(BinaryReader br)
	{
		toc_player_kickout pto;
		pto = new toc_player_kickout();
		pto.msg = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_event_list(BinaryReader br)
	{
		toc_player_event_list pto;
		pto = new toc_player_event_list();
		// begin toc_player_event_list.list
		{
			int sz1 = br.ReadUInt16();
			p_player_event[] ary1 = new p_player_event[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				p_player_event elm1 = new p_player_event();
				elm1.id = br.ReadInt32();  // base type
				elm1.open = br.ReadBoolean();  // base type
				elm1.progress = br.ReadInt32();  // base type
				elm1.total = br.ReadInt32();  // base type
				elm1.reward = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_take_event_reward(BinaryReader br)
	{
		toc_player_take_event_reward pto;
		pto = new toc_player_take_event_reward();
		pto.event_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_take_event_reward(tos_base p, BinaryWriter bw)
	{
		tos_player_take_event_reward pto = p as tos_player_take_event_reward;
		Assert(pto != null, "null value: proto");
		bw.Write(131161);  // message type
		bw.Write(pto.event_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_achievement_data(BinaryReader br)
	{
		toc_player_achievement_data pto;
		pto = new toc_player_achievement_data();
		pto.point_killer = br.ReadUInt32();  // base type
		pto.point_survivor = br.ReadUInt32();  // base type
		pto.point_general = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_achievement_data(tos_base p, BinaryWriter bw)
	{
		tos_player_achievement_data pto = p as tos_player_achievement_data;
		Assert(pto != null, "null value: proto");
		bw.Write(131162);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_achievement_point(BinaryReader br)
	{
		toc_player_achievement_point pto;
		pto = new toc_player_achievement_point();
		pto.group_id = br.ReadByte();  // base type
		pto.point = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_achievement_point_reward(BinaryReader br)
	{
		toc_player_achievement_point_reward pto;
		pto = new toc_player_achievement_point_reward();
		pto.id = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_achievement_point_reward(tos_base p, BinaryWriter bw)
	{
		tos_player_achievement_point_reward pto = p as tos_player_achievement_point_reward;
		Assert(pto != null, "null value: proto");
		bw.Write(131164);  // message type
		bw.Write(pto.id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_achievement_point_status(BinaryReader br)
	{
		toc_player_achievement_point_status pto;
		pto = new toc_player_achievement_point_status();
		pto.group_id = br.ReadByte();  // base type
		// begin toc_player_achievement_point_status.list
		{
			int sz1 = br.ReadUInt16();
			p_achievement_point_status[] ary1 = new p_achievement_point_status[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				p_achievement_point_status elm1 = new p_achievement_point_status();
				elm1.id = br.ReadUInt32();  // base type
				elm1.status = br.ReadByte();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_achievement_point_status(tos_base p, BinaryWriter bw)
	{
		tos_player_achievement_point_status pto = p as tos_player_achievement_point_status;
		Assert(pto != null, "null value: proto");
		bw.Write(131165);  // message type
		bw.Write(pto.group_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_achievement_point_status_changed(BinaryReader br)
	{
		toc_player_achievement_point_status_changed pto;
		pto = new toc_player_achievement_point_status_changed();
		pto.group_id = br.ReadByte();  // base type
		// begin toc_player_achievement_point_status_changed.list
		{
			int sz1 = br.ReadUInt16();
			p_achievement_point_status[] ary1 = new p_achievement_point_status[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				p_achievement_point_status elm1 = new p_achievement_point_status();
				elm1.id = br.ReadUInt32();  // base type
				elm1.status = br.ReadByte();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_set_icon(BinaryReader br)
	{
		toc_player_set_icon pto;
		pto = new toc_player_set_icon();
		pto.icon = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_set_icon(tos_base p, BinaryWriter bw)
	{
		tos_player_set_icon pto = p as tos_player_set_icon;
		Assert(pto != null, "null value: proto");
		bw.Write(131167);  // message type
		bw.Write(pto.icon);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_rename(BinaryReader br)
	{
		toc_player_rename pto;
		pto = new toc_player_rename();
		pto.success = br.ReadBoolean();  // base type
		pto.name = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_rename(tos_base p, BinaryWriter bw)
	{
		tos_player_rename pto = p as tos_player_rename;
		Assert(pto != null, "null value: proto");
		bw.Write(131168);  // message type
		bw.Write(pto.name);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_buff_list(BinaryReader br)
	{
		toc_player_buff_list pto;
		pto = new toc_player_buff_list();
		// begin toc_player_buff_list.list
		{
			int sz1 = br.ReadUInt16();
			buff[] ary1 = new buff[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				buff elm1 = new buff();
				elm1.buff_id = br.ReadInt32();  // base type
				elm1.time_limit = br.ReadInt32();  // base type
				elm1.left_num = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_buff_list(tos_base p, BinaryWriter bw)
	{
		tos_player_buff_list pto = p as tos_player_buff_list;
		Assert(pto != null, "null value: proto");
		bw.Write(131169);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_get_recommand_camp(BinaryReader br)
	{
		toc_player_get_recommand_camp pto;
		pto = new toc_player_get_recommand_camp();
		pto.camp = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_get_recommand_camp(tos_base p, BinaryWriter bw)
	{
		tos_player_get_recommand_camp pto = p as tos_player_get_recommand_camp;
		Assert(pto != null, "null value: proto");
		bw.Write(131170);  // message type
		bw.Write(pto.match_type);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_hero_auto_convert(BinaryReader br)
	{
		toc_player_hero_auto_convert pto;
		pto = new toc_player_hero_auto_convert();
		// begin toc_player_hero_auto_convert.item_list
		{
			int sz1 = br.ReadUInt16();
			Attachment[] ary1 = new Attachment[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				Attachment elm1 = new Attachment();
				elm1.item_id = br.ReadInt32();  // base type
				elm1.item_cnt = br.ReadInt32();  // base type
				elm1.days = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.item_list = ary1;
		}
		pto.item_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_create_room(BinaryReader br)
	{
		toc_player_create_room pto;
		pto = new toc_player_create_room();
		pto.room_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_create_room(tos_base p, BinaryWriter bw)
	{
		tos_player_create_room pto = p as tos_player_create_room;
		Assert(pto != null, "null value: proto");
		bw.Write(131172);  // message type
		bw.Write(pto.gamerule);  // base type
		bw.Write(pto.map_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_room_join_player(BinaryReader br)
	{
		toc_player_room_join_player pto;
		pto = new toc_player_room_join_player();
		pto.room_id = br.ReadInt32();  // base type
		pto.leader_id = br.ReadInt64();  // base type
		// begin toc_player_room_join_player.player
		{
			RoomPlayer v = new RoomPlayer();
			v.playerid = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.icon = br.ReadInt32();  // base type
			v.level = br.ReadInt32();  // base type
			v.camp = br.ReadInt32();  // base type
			v.pos = br.ReadInt32();  // base type
			pto.player = v;
		}
		pto.gamerule = br.ReadString();  // base type
		pto.map_id = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_room_info(BinaryReader br)
	{
		toc_player_room_info pto;
		pto = new toc_player_room_info();
		pto.leader_id = br.ReadInt64();  // base type
		// begin toc_player_room_info.players
		{
			int sz1 = br.ReadUInt16();
			RoomPlayer[] ary1 = new RoomPlayer[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				RoomPlayer elm1 = new RoomPlayer();
				elm1.playerid = br.ReadInt64();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.icon = br.ReadInt32();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.camp = br.ReadInt32();  // base type
				elm1.pos = br.ReadInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.players = ary1;
		}
		pto.gamerule = br.ReadString();  // base type
		pto.map_id = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_room_invite(tos_base p, BinaryWriter bw)
	{
		tos_player_room_invite pto = p as tos_player_room_invite;
		Assert(pto != null, "null value: proto");
		bw.Write(131175);  // message type
		bw.Write(pto.guest_id);  // base type
		bw.Write(pto.room_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_room_be_invited(BinaryReader br)
	{
		toc_player_room_be_invited pto;
		pto = new toc_player_room_be_invited();
		// begin toc_player_room_be_invited.player
		{
			RoomPlayer v = new RoomPlayer();
			v.playerid = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.icon = br.ReadInt32();  // base type
			v.level = br.ReadInt32();  // base type
			v.camp = br.ReadInt32();  // base type
			v.pos = br.ReadInt32();  // base type
			pto.player = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_room_reply_invite(BinaryReader br)
	{
		toc_player_room_reply_invite pto;
		pto = new toc_player_room_reply_invite();
		pto.guest_id = br.ReadInt64();  // base type
		pto.ret = br.ReadInt32();  // base type
		pto.name = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_room_reply_invite(tos_base p, BinaryWriter bw)
	{
		tos_player_room_reply_invite pto = p as tos_player_room_reply_invite;
		Assert(pto != null, "null value: proto");
		bw.Write(131177);  // message type
		bw.Write(pto.host_id);  // base type
		bw.Write(pto.ret);  // base type
		bw.Write(pto.shield);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_remove_room_player(tos_base p, BinaryWriter bw)
	{
		tos_player_remove_room_player pto = p as tos_player_remove_room_player;
		Assert(pto != null, "null value: proto");
		bw.Write(131178);  // message type
		bw.Write(pto.room_id);  // base type
		bw.Write(pto.playerid);  // base type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_transfer_room_leader(BinaryReader br)
	{
		toc_player_transfer_room_leader pto;
		pto = new toc_player_transfer_room_leader();
		pto.to_id = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_dismiss_room(BinaryReader br)
	{
		toc_player_dismiss_room pto;
		pto = new toc_player_dismiss_room();
		pto.room_id = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_room_add_ai(tos_base p, BinaryWriter bw)
	{
		tos_player_room_add_ai pto = p as tos_player_room_add_ai;
		Assert(pto != null, "null value: proto");
		bw.Write(131181);  // message type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.room_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_room_all_ai(tos_base p, BinaryWriter bw)
	{
		tos_player_room_all_ai pto = p as tos_player_room_all_ai;
		Assert(pto != null, "null value: proto");
		bw.Write(131182);  // message type
		bw.Write(pto.room_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_room_choose_gamerule(tos_base p, BinaryWriter bw)
	{
		tos_player_room_choose_gamerule pto = p as tos_player_room_choose_gamerule;
		Assert(pto != null, "null value: proto");
		bw.Write(131183);  // message type
		bw.Write(pto.room_id);  // base type
		bw.Write(pto.gamerule);  // base type
		bw.Write(pto.map_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_room_change_camp(BinaryReader br)
	{
		toc_player_room_change_camp pto;
		pto = new toc_player_room_change_camp();
		pto.playerid = br.ReadInt64();  // base type
		pto.camp = br.ReadInt32();  // base type
		pto.pos = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_room_change_camp(tos_base p, BinaryWriter bw)
	{
		tos_player_room_change_camp pto = p as tos_player_room_change_camp;
		Assert(pto != null, "null value: proto");
		bw.Write(131184);  // message type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.pos);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_room_change_map(BinaryReader br)
	{
		toc_player_room_change_map pto;
		pto = new toc_player_room_change_map();
		pto.map_id = br.ReadString();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_room_change_map(tos_base p, BinaryWriter bw)
	{
		tos_player_room_change_map pto = p as tos_player_room_change_map;
		Assert(pto != null, "null value: proto");
		bw.Write(131185);  // message type
		bw.Write(pto.map_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_player_leave_room(BinaryReader br)
	{
		toc_player_leave_room pto;
		pto = new toc_player_leave_room();
		pto.playerid = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_player_leave_room(tos_base p, BinaryWriter bw)
	{
		tos_player_leave_room pto = p as tos_player_leave_room;
		Assert(pto != null, "null value: proto");
		bw.Write(131186);  // message type
		bw.Write(pto.room_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_fight_settle(BinaryReader br)
	{
		toc_fight_settle pto;
		pto = new toc_fight_settle();
		pto.playerid = br.ReadInt64();  // base type
		pto.heroid = br.ReadInt32();  // base type
		pto.coin = br.ReadInt32();  // base type
		pto.exp = br.ReadInt32();  // base type
		pto.diamond = br.ReadInt32();  // base type
		pto.degree = br.ReadInt32();  // base type
		pto.old_level = br.ReadInt32();  // base type
		pto.old_exp = br.ReadInt32();  // base type
		pto.hero_old_level = br.ReadInt32();  // base type
		pto.hero_old_degree = br.ReadInt32();  // base type
		pto.new_level = br.ReadInt32();  // base type
		pto.new_exp = br.ReadInt32();  // base type
		pto.hero_new_level = br.ReadInt32();  // base type
		pto.hero_new_degree = br.ReadInt32();  // base type
		pto.buffCoin = br.ReadSingle();  // base type
		pto.buffExp = br.ReadSingle();  // base type
		pto.buffDegree = br.ReadSingle();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_fight_settle(tos_base p, BinaryWriter bw)
	{
		tos_fight_settle pto = p as tos_fight_settle;
		Assert(pto != null, "null value: proto");
		bw.Write(196609);  // message type
		bw.Write(pto.heroid);  // base type
		bw.Write(pto.win_lose);  // base type
		bw.Write(pto.total_score);  // base type
		// begin tos_fight_settle.behavior_score
		{
			int[] ary1 = pto.behavior_score;
			Assert(ary1 != null, "null value: proto.behavior_score");
			// The count is cast to ushort. The check keeps lengths that would not fit from being
			// written, stopping at 32767.
			Assert(ary1.Length <= 32767, "proto.behavior_score length out of range:", ary1.Length);
			bw.Write((ushort)ary1.Length);
			for(int idx1 = 0; idx1 < ary1.Length; ++idx1)
			{
				bw.Write(ary1[idx1]);  // base type
			}
		}
		bw.Write(pto.fight_time);  // base type
		bw.Write(pto.is_ai);  // base type
		// begin tos_fight_settle.list
		{
			SettleData[] ary1 = pto.list;
			Assert(ary1 != null, "null value: proto.list");
			Assert(ary1.Length <= 32767, "proto.list length out of range:", ary1.Length);
			bw.Write((ushort)ary1.Length);
			for(int idx1 = 0; idx1 < ary1.Length; ++idx1)
			{
				SettleData elm1 = ary1[idx1];
				// Each element is written inline with no null marker, so every slot must hold an
				// object.
				Assert(elm1 != null, "null value: ary3[idx4]");
				bw.Write(elm1.name);  // base type
				bw.Write(elm1.value);  // base type
			}
		}
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_fight_broadcast_offline(BinaryReader br)
	{
		toc_fight_broadcast_offline pto;
		pto = new toc_fight_broadcast_offline();
		pto.playerid = br.ReadInt64();  // base type
		pto.typ = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_fight_frame_rate(tos_base p, BinaryWriter bw)
	{
		tos_fight_frame_rate pto = p as tos_fight_frame_rate;
		Assert(pto != null, "null value: proto");
		bw.Write(196611);  // message type
		bw.Write(pto.frame_rate);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_update_data(BinaryReader br)
	{
		toc_friend_update_data pto;
		pto = new toc_friend_update_data();
		// begin toc_friend_update_data.data
		{
			FriendData v = new FriendData();
			v.playerId = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.level = br.ReadInt32();  // base type
			v.icon = br.ReadInt32();  // base type
			v.logout_time = br.ReadInt32();  // base type
			v.handle = br.ReadInt32();  // base type
			v.fight = br.ReadBoolean();  // base type
			v.isFriend = br.ReadBoolean();  // base type
			v.isSend = br.ReadBoolean();  // base type
			v.team_id = br.ReadInt32();  // base type
			v.rank_killer = br.ReadUInt32();  // base type
			v.rank_survivor = br.ReadUInt32();  // base type
			v.rank_killer_king = br.ReadUInt32();  // base type
			v.rank_survivor_king = br.ReadUInt32();  // base type
			pto.data = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_follow_list(BinaryReader br)
	{
		toc_friend_follow_list pto;
		pto = new toc_friend_follow_list();
		pto.page = br.ReadInt32();  // base type
		pto.total_number = br.ReadInt32();  // base type
		// begin toc_friend_follow_list.follow_list
		{
			int sz1 = br.ReadUInt16();
			FriendData[] ary1 = new FriendData[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				FriendData elm1 = new FriendData();
				elm1.playerId = br.ReadInt64();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.icon = br.ReadInt32();  // base type
				elm1.logout_time = br.ReadInt32();  // base type
				elm1.handle = br.ReadInt32();  // base type
				elm1.fight = br.ReadBoolean();  // base type
				elm1.isFriend = br.ReadBoolean();  // base type
				elm1.isSend = br.ReadBoolean();  // base type
				elm1.team_id = br.ReadInt32();  // base type
				elm1.rank_killer = br.ReadUInt32();  // base type
				elm1.rank_survivor = br.ReadUInt32();  // base type
				elm1.rank_killer_king = br.ReadUInt32();  // base type
				elm1.rank_survivor_king = br.ReadUInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.follow_list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_friend_follow_list(tos_base p, BinaryWriter bw)
	{
		tos_friend_follow_list pto = p as tos_friend_follow_list;
		Assert(pto != null, "null value: proto");
		bw.Write(262146);  // message type
		bw.Write(pto.page);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_fans_list(BinaryReader br)
	{
		toc_friend_fans_list pto;
		pto = new toc_friend_fans_list();
		pto.page = br.ReadInt32();  // base type
		pto.total_number = br.ReadInt32();  // base type
		// begin toc_friend_fans_list.fans_list
		{
			int sz1 = br.ReadUInt16();
			FriendData[] ary1 = new FriendData[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				FriendData elm1 = new FriendData();
				elm1.playerId = br.ReadInt64();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.icon = br.ReadInt32();  // base type
				elm1.logout_time = br.ReadInt32();  // base type
				elm1.handle = br.ReadInt32();  // base type
				elm1.fight = br.ReadBoolean();  // base type
				elm1.isFriend = br.ReadBoolean();  // base type
				elm1.isSend = br.ReadBoolean();  // base type
				elm1.team_id = br.ReadInt32();  // base type
				elm1.rank_killer = br.ReadUInt32();  // base type
				elm1.rank_survivor = br.ReadUInt32();  // base type
				elm1.rank_killer_king = br.ReadUInt32();  // base type
				elm1.rank_survivor_king = br.ReadUInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.fans_list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_friend_fans_list(tos_base p, BinaryWriter bw)
	{
		tos_friend_fans_list pto = p as tos_friend_fans_list;
		Assert(pto != null, "null value: proto");
		bw.Write(262147);  // message type
		bw.Write(pto.page);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_recommend_list(BinaryReader br)
	{
		toc_friend_recommend_list pto;
		pto = new toc_friend_recommend_list();
		pto.page = br.ReadInt32();  // base type
		pto.total_number = br.ReadInt32();  // base type
		// begin toc_friend_recommend_list.recommend_list
		{
			int sz1 = br.ReadUInt16();
			FriendData[] ary1 = new FriendData[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				FriendData elm1 = new FriendData();
				elm1.playerId = br.ReadInt64();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.level = br.ReadInt32();  // base type
				elm1.icon = br.ReadInt32();  // base type
				elm1.logout_time = br.ReadInt32();  // base type
				elm1.handle = br.ReadInt32();  // base type
				elm1.fight = br.ReadBoolean();  // base type
				elm1.isFriend = br.ReadBoolean();  // base type
				elm1.isSend = br.ReadBoolean();  // base type
				elm1.team_id = br.ReadInt32();  // base type
				elm1.rank_killer = br.ReadUInt32();  // base type
				elm1.rank_survivor = br.ReadUInt32();  // base type
				elm1.rank_killer_king = br.ReadUInt32();  // base type
				elm1.rank_survivor_king = br.ReadUInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.recommend_list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_friend_recommend_list(tos_base p, BinaryWriter bw)
	{
		tos_friend_recommend_list pto = p as tos_friend_recommend_list;
		Assert(pto != null, "null value: proto");
		bw.Write(262148);  // message type
		bw.Write(pto.page);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_follow_player(BinaryReader br)
	{
		toc_friend_follow_player pto;
		pto = new toc_friend_follow_player();
		// begin toc_friend_follow_player.friend_data
		{
			FriendData v = new FriendData();
			v.playerId = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.level = br.ReadInt32();  // base type
			v.icon = br.ReadInt32();  // base type
			v.logout_time = br.ReadInt32();  // base type
			v.handle = br.ReadInt32();  // base type
			v.fight = br.ReadBoolean();  // base type
			v.isFriend = br.ReadBoolean();  // base type
			v.isSend = br.ReadBoolean();  // base type
			v.team_id = br.ReadInt32();  // base type
			v.rank_killer = br.ReadUInt32();  // base type
			v.rank_survivor = br.ReadUInt32();  // base type
			v.rank_killer_king = br.ReadUInt32();  // base type
			v.rank_survivor_king = br.ReadUInt32();  // base type
			pto.friend_data = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_friend_follow_player(tos_base p, BinaryWriter bw)
	{
		tos_friend_follow_player pto = p as tos_friend_follow_player;
		Assert(pto != null, "null value: proto");
		bw.Write(262149);  // message type
		bw.Write(pto.playerId);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_unfollow_player(BinaryReader br)
	{
		toc_friend_unfollow_player pto;
		pto = new toc_friend_unfollow_player();
		pto.playerId = br.ReadInt64();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_friend_unfollow_player(tos_base p, BinaryWriter bw)
	{
		tos_friend_unfollow_player pto = p as tos_friend_unfollow_player;
		Assert(pto != null, "null value: proto");
		bw.Write(262150);  // message type
		bw.Write(pto.playerId);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_send_daily_gift(BinaryReader br)
	{
		toc_friend_send_daily_gift pto;
		pto = new toc_friend_send_daily_gift();
		// begin toc_friend_send_daily_gift.friend_data
		{
			FriendData v = new FriendData();
			v.playerId = br.ReadInt64();  // base type
			v.name = br.ReadString();  // base type
			v.level = br.ReadInt32();  // base type
			v.icon = br.ReadInt32();  // base type
			v.logout_time = br.ReadInt32();  // base type
			v.handle = br.ReadInt32();  // base type
			v.fight = br.ReadBoolean();  // base type
			v.isFriend = br.ReadBoolean();  // base type
			v.isSend = br.ReadBoolean();  // base type
			v.team_id = br.ReadInt32();  // base type
			v.rank_killer = br.ReadUInt32();  // base type
			v.rank_survivor = br.ReadUInt32();  // base type
			v.rank_killer_king = br.ReadUInt32();  // base type
			v.rank_survivor_king = br.ReadUInt32();  // base type
			pto.friend_data = v;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_friend_send_daily_gift(tos_base p, BinaryWriter bw)
	{
		tos_friend_send_daily_gift pto = p as tos_friend_send_daily_gift;
		Assert(pto != null, "null value: proto");
		bw.Write(262151);  // message type
		bw.Write(pto.playerId);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_friend_daily_gift_info(BinaryReader br)
	{
		toc_friend_daily_gift_info pto;
		pto = new toc_friend_daily_gift_info();
		pto.daily_receive = br.ReadInt32();  // base type
		pto.daily_send = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_friend_daily_gift_info(tos_base p, BinaryWriter bw)
	{
		tos_friend_daily_gift_info pto = p as tos_friend_daily_gift_info;
		Assert(pto != null, "null value: proto");
		bw.Write(262152);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_ranklist_get_list(BinaryReader br)
	{
		toc_ranklist_get_list pto;
		pto = new toc_ranklist_get_list();
		pto.name = br.ReadString();  // base type
		pto.page = br.ReadUInt32();  // base type
		pto.total = br.ReadUInt32();  // base type
		// begin toc_ranklist_get_list.list
		{
			int sz1 = br.ReadUInt16();
			p_ranklist_data[] ary1 = new p_ranklist_data[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				p_ranklist_data elm1 = new p_ranklist_data();
				elm1.rank = br.ReadUInt32();  // base type
				elm1.val = br.ReadInt32();  // base type
				elm1.id = br.ReadInt64();  // base type
				elm1.name = br.ReadString();  // base type
				elm1.icon = br.ReadInt32();  // base type
				elm1.rank_killer_king = br.ReadUInt32();  // base type
				elm1.rank_survivor_king = br.ReadUInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_ranklist_get_list(tos_base p, BinaryWriter bw)
	{
		tos_ranklist_get_list pto = p as tos_ranklist_get_list;
		Assert(pto != null, "null value: proto");
		bw.Write(327681);  // message type
		bw.Write(pto.name);  // base type
		bw.Write(pto.page);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_ranklist_get_player_rank(BinaryReader br)
	{
		toc_ranklist_get_player_rank pto;
		pto = new toc_ranklist_get_player_rank();
		pto.name = br.ReadString();  // base type
		pto.rank = br.ReadUInt32();  // base type
		pto.val = br.ReadInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_ranklist_get_player_rank(tos_base p, BinaryWriter bw)
	{
		tos_ranklist_get_player_rank pto = p as tos_ranklist_get_player_rank;
		Assert(pto != null, "null value: proto");
		bw.Write(327682);  // message type
		bw.Write(pto.name);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_rank_season(BinaryReader br)
	{
		toc_rank_season pto;
		pto = new toc_rank_season();
		pto.last_score_killer = br.ReadInt32();  // base type
		pto.last_score_survivor = br.ReadInt32();  // base type
		pto.cur_season = br.ReadUInt32();  // base type
		pto.cur_score_killer = br.ReadUInt32();  // base type
		pto.cur_score_survivor = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_rank_season(tos_base p, BinaryWriter bw)
	{
		tos_rank_season pto = p as tos_rank_season;
		Assert(pto != null, "null value: proto");
		bw.Write(393217);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_rank_result(BinaryReader br)
	{
		toc_rank_result pto;
		pto = new toc_rank_result();
		pto.score_old = br.ReadUInt32();  // base type
		pto.score_add = br.ReadInt32();  // base type
		// begin toc_rank_result.list
		{
			int sz1 = br.ReadUInt16();
			p_result_data[] ary1 = new p_result_data[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				p_result_data elm1 = new p_result_data();
				elm1.name = br.ReadString();  // base type
				elm1.value = br.ReadDouble();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.fight_id = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_rank_upgrade_data_query(BinaryReader br)
	{
		toc_rank_upgrade_data_query pto;
		pto = new toc_rank_upgrade_data_query();
		pto.camp = br.ReadByte();  // base type
		pto.id = br.ReadUInt32();  // base type
		// begin toc_rank_upgrade_data_query.result
		{
			int sz1 = br.ReadUInt16();
			uint[] ary1 = new uint[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				ary1[idx1] = br.ReadUInt32();  // base type
			}
			pto.result = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_rank_upgrade_data_query(tos_base p, BinaryWriter bw)
	{
		tos_rank_upgrade_data_query pto = p as tos_rank_upgrade_data_query;
		Assert(pto != null, "null value: proto");
		bw.Write(393219);  // message type
		bw.Write(pto.camp);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_rank_upgrade_state(BinaryReader br)
	{
		toc_rank_upgrade_state pto;
		pto = new toc_rank_upgrade_state();
		pto.id = br.ReadUInt32();  // base type
		pto.state = br.ReadByte();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_rank_last_result(BinaryReader br)
	{
		toc_rank_last_result pto;
		pto = new toc_rank_last_result();
		// begin toc_rank_last_result.list
		{
			int sz1 = br.ReadUInt16();
			toc_rank_result[] ary1 = new toc_rank_result[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				// Each element is laid out like a whole toc_rank_result body, including its own
				// trailing sid.
				toc_rank_result elm1 = new toc_rank_result();
				elm1.score_old = br.ReadUInt32();  // base type
				elm1.score_add = br.ReadInt32();  // base type
				// begin toc_rank_last_result.list.list
				{
					int sz2 = br.ReadUInt16();
					p_result_data[] ary2 = new p_result_data[sz2];
					for(int idx2 = 0; idx2 < sz2; ++idx2)
					{
						p_result_data elm2 = new p_result_data();
						elm2.name = br.ReadString();  // base type
						elm2.value = br.ReadDouble();  // base type
						ary2[idx2] = elm2;
					}
					elm1.list = ary2;
				}
				elm1.fight_id = br.ReadUInt32();  // base type
				// This is the element's own sid, separate from the message sid read after the
				// list.
				elm1.sid = br.ReadUInt32();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}

	//this code is auto generated by pbtool
	static void Write_tos_rank_last_result(tos_base p, BinaryWriter bw)
	{
		tos_rank_last_result pto = p as tos_rank_last_result;
		Assert(pto != null, "null value: proto");
		bw.Write(393221);  // message type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static void Write_tos_rank_read_last_result(tos_base p, BinaryWriter bw)
	{
		tos_rank_read_last_result pto = p as tos_rank_read_last_result;
		Assert(pto != null, "null value: proto");
		bw.Write(393222);  // message type
		bw.Write(pto.fight_id);  // base type
		bw.Write(pto.sid);  // base type
	}

	//this code is auto generated by pbtool
	static toc_base Read_toc_rank_upgrade_result(BinaryReader br)
	{
		toc_rank_upgrade_result pto;
		pto = new toc_rank_upgrade_result();
		pto.fight_id = br.ReadUInt32();  // base type
		// begin toc_rank_upgrade_result.list
		{
			int sz1 = br.ReadUInt16();
			p_result_data[] ary1 = new p_result_data[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				p_result_data elm1 = new p_result_data();
				elm1.name = br.ReadString();  // base type
				elm1.value = br.ReadDouble();  // base type
				ary1[idx1] = elm1;
			}
			pto.list = ary1;
		}
		// begin toc_rank_upgrade_result.record
		{
			int sz1 = br.ReadUInt16();
			uint[] ary1 = new uint[sz1];
			for(int idx1 = 0; idx1 < sz1; ++idx1)
			{
				ary1[idx1] = br.ReadUInt32();  // base type
			}
			pto.record = ary1;
		}
		pto.ranklevel_id = br.ReadUInt32();  // base type
		pto.sid = br.ReadUInt32();  // base type
		return pto;
	}
}
