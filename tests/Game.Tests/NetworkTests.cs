/*
 * Round-trips network messages through ByteQueue and CCMafiaMessageProcessor. A message writes its
 * frame into a queue, HasMessage tells whether a whole frame is buffered, and ReadMessageFromQueue
 * consumes one frame and returns the decoded message. Equality is judged by serializing every
 * public member to JSON, fields included, so nested arrays and records are compared value by
 * value.
 */
using System.Text;
using System.Text.Json;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;
using Xunit;

namespace Game.Tests
{
	public class NetworkTests
	{
		readonly CCMafiaMessageProcessor processor = new CCMafiaMessageProcessor();

		/// <summary>
		/// IncludeFields makes public fields part of the JSON, which JsonSerializer otherwise
		/// skips. Passing the runtime type serializes the concrete message's members rather than
		/// those of object.
		/// </summary>
		static string Fields(object pMessage)
		{
			return JsonSerializer.Serialize(pMessage, pMessage.GetType(), new JsonSerializerOptions { IncludeFields = true });
		}

		/// <summary>
		/// Writes the message into a fresh queue and drains every byte back out, giving the exact
		/// frame the message produces.
		/// </summary>
		static byte[] Frame(BaseMsg pMessage)
		{
			ByteQueue queue = new ByteQueue();
			pMessage.WriteToByteQueue(queue);
			byte[] bytes = new byte[queue.Length];
			queue.Dequeue(bytes, 0, bytes.Length);
			return bytes;
		}

		T ReadOne<T>(ByteQueue pQueue)
		{
			Assert.True(processor.HasMessage(pQueue));
			return Assert.IsType<T>(processor.ReadMessageFromQueue(pQueue));
		}

		[Fact]
		public void RequestGoesToBytesAndBackWithEveryField()
		{
			MSG_CLIENT_LOGINTOG request = MsgFactory.Create<MSG_CLIENT_LOGINTOG>();
			request.UserId = 1234567890123L;
			request.Version = 1001;
			request.WebFlag = 1;
			Encoding.UTF8.GetBytes("session-key").CopyTo(request.SessionKey, 0);
			ByteQueue queue = new ByteQueue();
			request.WriteToByteQueue(queue);

			Assert.Equal(Fields(request), Fields(ReadOne<MSG_CLIENT_LOGINTOG>(queue)));
			// The read consumed the whole frame and left no bytes behind.
			Assert.Equal(0, queue.Length);
		}

		[Fact]
		public void ResponseWithNestedRecordsGoesToBytesAndBackWithEveryField()
		{
			MSG_RESP_RACINGINFO response = new MSG_RESP_RACINGINFO();
			response.RankId = 7;
			response.RacingRefreshTime = 3600;
			response.HeroLen = 1;
			response.HeroData[0].HeroId = -2;
			response.HeroData[5].TalentId = 9;
			response.EnemyLen = 5;
			response.EnemyData[4].UserId = -5L;
			response.EnemyData[4].Name[31] = 0x41;
			response.EnemyData[4].HeroData[5].Pos = 2;
			response.ReportData[2].RankChange = -3;
			ByteQueue queue = new ByteQueue();
			response.WriteToByteQueue(queue);

			Assert.Equal(Fields(response), Fields(ReadOne<MSG_RESP_RACINGINFO>(queue)));
		}

		[Fact]
		public void FrameSplitAcrossTwoReadsWaitsForItsSecondPart()
		{
			MSG_RESP_UPDATE_MONEY money = new MSG_RESP_UPDATE_MONEY();
			money.btMoneyType = 3;
			money.dwMoney = 250;
			byte[] frame = Frame(money);
			ByteQueue queue = new ByteQueue();

			// The first six bytes alone do not make a whole frame, so HasMessage reports false
			// until the rest is queued.
			queue.Enqueue(frame, 0, 6);
			Assert.False(processor.HasMessage(queue));
			queue.Enqueue(frame, 6, frame.Length - 6);

			Assert.Equal(250u, ReadOne<MSG_RESP_UPDATE_MONEY>(queue).dwMoney);
		}

		[Fact]
		public void FrameWithUnknownOpcodeIsSkipped()
		{
			ByteQueue queue = new ByteQueue();
			byte[] keepAliveReply = { 2, 0, 0xEC, 0x03, 9, 9 };
			queue.Enqueue(keepAliveReply, 0, keepAliveReply.Length);
			MSG_GAMESERVER_LOGINRESP login = new MSG_GAMESERVER_LOGINRESP();
			login.LoginResult = 4;
			byte[] frame = Frame(login);
			queue.Enqueue(frame, 0, frame.Length);

			Assert.True(processor.HasMessage(queue));
			// The first frame is whole, so HasMessage is true, but it decodes to no message.
			// Reading consumes it and returns null, and the next read finds the login response.
			Assert.Null(processor.ReadMessageFromQueue(queue));
			Assert.Equal(4, ReadOne<MSG_GAMESERVER_LOGINRESP>(queue).LoginResult);
		}
	}
}
