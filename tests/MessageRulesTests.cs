using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using IXTEVIO.Enums;
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // What the players' games say to each other: NetGameMessage (a fighter's state and RPCs) and GameState (JSON).
    public class MessageRulesTests
    {
        /// <summary>
        /// Init is non-public, so it is reached by reflection; one argument picks the string
        /// overload, two pick (byte[], bool).
        /// </summary>
        static void Init(DictionaryBaseObject o, params object[] args) =>
            typeof(DictionaryBaseObject).GetMethod("Init", BindingFlags.Instance | BindingFlags.NonPublic, null,
                args.Length == 1 ? new[] { typeof(string) } : new[] { typeof(byte[]), typeof(bool) }, null).Invoke(o, args);

        [Fact]
        public void EveryFieldAndTheRpcArgumentsSurviveTheTripWhateverTheCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes 1.5 as "1,5", and the message is comma-separated, so any
            // culture-sensitive number formatting would split a float into two fields and shift
            // every field after it.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var m = new NetGameMessage(7)
                {
                    Grounded = true, NegativeBuff = NegativeBuffs.Shock, Position = new Vector2(1.5f, -2.25f),
                    Velocity = new Vector2(0.125f, 3), Speed = 1, FacingDirection = -1, HP = 296, Combo = 5,
                    RPCName = "D", RPCArgs = new[] { "Landmine", "2" }
                };
                // Fields go out in a fixed order: order, type, then each set field (a Vector2 as
                // two numbers), with the RPC name and its arguments last. The type 511 is the flag
                // union of every field set here.
                Assert.Equal("7,511,1,2,1.5,-2.25,0.125,3,1,-1,296,5,D,Landmine,2", m.SerializeToString());

                var r = new NetGameMessage();
                r.Deserialize(m.SerializeToBytes());
                Assert.Equal(7, r.Order);
                Assert.Equal((GameMessageType)511, r.Type);
                Assert.True(r.Grounded);
                Assert.Equal(NegativeBuffs.Shock, r.NegativeBuff);
                Assert.Equal(new Vector2(1.5f, -2.25f), r.Position);
                Assert.Equal(new Vector2(0.125f, 3), r.Velocity);
                Assert.Equal((byte)1, r.Speed);
                Assert.Equal((sbyte)-1, r.FacingDirection);
                Assert.Equal((short)296, r.HP);
                Assert.Equal((byte)5, r.Combo);
                Assert.Equal("D", r.RPCName);
                Assert.Equal(new[] { "Landmine", "2" }, r.RPCArgs);
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave the culture changed for
                // later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OnlyTheFieldsSetAreSentAndClearingOneDropsItsFlag()
        {
            var m = new NetGameMessage(3) { HP = 10, Combo = 2 };
            Assert.Equal(GameMessageType.HP_ONLY | GameMessageType.COMBO_ONLY, m.Type);
            m.HP = null;
            // Clearing HP removes its flag, leaving only COMBO_ONLY (128 here), so the message is
            // order 3, type 128, combo 2.
            Assert.Equal("3,128,2", m.SerializeToString());
            m.Reset();
            // Reset clears every field, so only the order and a type of 0 remain.
            Assert.Equal("3,0", m.SerializeToString());
        }

        [Fact]
        public void AReusedMessageForgetsThePreviousOnesFields()
        {
            var m = new NetGameMessage();
            // 260 is 256 plus 4: position (two numbers), then the RPC name "P" and its one
            // argument.
            m.Deserialize("1,260,2.5,1,P,Crate");
            Assert.Equal(new Vector2(2.5f, 1), m.Position);
            // Deserializing must clear the fields the new type lacks, or the earlier position and
            // arguments would carry over into this message.
            m.Deserialize("2,256,Jump");
            Assert.Null(m.Position);
            Assert.Equal("Jump", m.RPCName);
            Assert.Null(m.RPCArgs);
            // A negative order still parses, and type 0 means no fields follow.
            m.Deserialize("-20,0");
            Assert.Equal(-20, m.Order);
            Assert.Null(m.RPCName);
        }

        [Fact]
        public void GameStateSurvivesTheJsonTrip()
        {
            var s = new GameState { Id = -4, CommandName = "go", Position = new Vector2(1.5f, 2), Velocity = new Vector2(-3, 0.5f), FacingDir = -1, Speed = 1, HP = 250 };
            var r = new GameState();
            // ToBytes gives the JSON as ASCII, so it is read back through the string overload.
            Init(r, Encoding.ASCII.GetString(s.ToBytes()));
            Assert.Equal(-4, r.Id);
            Assert.Equal("go", r.CommandName);
            Assert.Equal(new Vector2(1.5f, 2), r.Position);
            Assert.Equal(new Vector2(-3, 0.5f), r.Velocity);
            Assert.Equal(-1, r.FacingDir);
            Assert.Equal(1, r.Speed);
            Assert.Equal(250, r.HP);
            Assert.True(r.HasPosition() && r.HasVelocity() && r.HasCommand() && r.HasFacingDir() && r.HasSpeed());
            r.Reset();
            // After Reset no key is written, not even the fallbacks.
            Assert.Equal("{}", r.ToString());
        }

        [Fact]
        public void GameStateWithoutAFieldGivesItsFallback()
        {
            var s = new GameState();
            Init(s, "{\"n\":\"Bob\"}");
            // Missing keys give fallbacks: Id -1, a zero position with HasPosition false, a null
            // command and 0 HP.
            Assert.Equal(-1, s.Id);
            Assert.Equal(Vector2.zero, s.Position);
            Assert.False(s.HasPosition());
            Assert.Null(s.CommandName);
            Assert.Equal(0, s.HP);
        }

        [Fact]
        public void CompressedGameStateFromAnotherSessionIsRead()
        {
            var packed = new MemoryStream();
            // The GZipStream must be disposed before ToArray so the compressed footer is written;
            // the using block does that.
            using (var gz = new GZipStream(packed, CompressionMode.Compress))
                gz.Write(Encoding.ASCII.GetBytes("{\"id\":-2,\"g\":1}"));
            var s = new GameState();
            // The true argument goes with the gzip-compressed bytes.
            Init(s, packed.ToArray(), true);
            Assert.Equal(-2, s.Id);
        }

    }
}
