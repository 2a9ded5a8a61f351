/*
 * Carries one network game update as optional fields, each flagged by a bit in Type, and converts
 * it to and from a comma-separated ASCII string. SerializeToString writes Order, then Type, then
 * each present field in a fixed order. Deserialize reads Type first and uses its bits to know
 * which fields follow, so the two methods must keep that order in step.
 */
using IXTEVIO.Enums;
using System.Globalization;
using System.Text;
using UnityEngine;

public class NetGameMessage
{
	// Properties
	public int Order { get; set; }
	public GameMessageType Type { get; private set; }
	/// <summary>
	/// Each nullable property's setter keeps its own bit in Type in step with whether it holds a
	/// value.
	/// </summary>
	public bool? Grounded
	{
		get { return _grounded; }
		set
		{
			_grounded = value;
			if (_grounded != null)
				Type |= GameMessageType.GROUNDED_ONLY;
			else
				Type &= ~GameMessageType.GROUNDED_ONLY;
		}
	}
	public NegativeBuffs? NegativeBuff
	{
		get { return _buff; }
		set
		{
			_buff = value;
			if (_buff != null)
				Type |= GameMessageType.NEGATIVE_BUFF_ONLY;
			else
				Type &= ~GameMessageType.NEGATIVE_BUFF_ONLY;
		}
	}
	public Vector2? Position
	{
		get { return _pos; }
		set
		{
			_pos = value;
			if (_pos != null)
				Type |= GameMessageType.POSITION_ONLY;
			else
				Type &= ~GameMessageType.POSITION_ONLY;
		}
	}
	public Vector2? Velocity
	{
		get { return _vel; }
		set
		{
			_vel = value;
			if (_vel != null)
				Type |= GameMessageType.VELOCITY_ONLY;
			else
				Type &= ~GameMessageType.VELOCITY_ONLY;
		}
	}
	public byte? Speed
	{
		get { return _speed; }
		set
		{
			_speed = value;
			if (_speed != null)
				Type |= GameMessageType.SPEED_ONLY;
			else
				Type &= ~GameMessageType.SPEED_ONLY;
		}
	}
	public sbyte? FacingDirection
	{
		get { return _facingDir; }
		set
		{
			_facingDir = value;
			if (_facingDir != null)
				Type |= GameMessageType.FACING_DIR_ONLY;
			else
				Type &= ~GameMessageType.FACING_DIR_ONLY;
		}
	}
	public short? HP
	{
		get { return _hp; }
		set
		{
			_hp = value;
			if (_hp != null)
				Type |= GameMessageType.HP_ONLY;
			else
				Type &= ~GameMessageType.HP_ONLY;
		}
	}
	public byte? Combo
	{
		get { return _combo; }
		set
		{
			_combo = value;
			if (_combo != null)
				Type |= GameMessageType.COMBO_ONLY;
			else
				Type &= ~GameMessageType.COMBO_ONLY;
		}
	}
	/// <summary>
	/// An empty string counts as absent here and clears the RPC bit, unlike the nullable
	/// properties.
	/// </summary>
	public string RPCName
	{
		get { return _rpcName; }
		set
		{
			_rpcName = value;
			if (!string.IsNullOrEmpty(_rpcName))
				Type |= GameMessageType.RPC;
			else
				Type &= ~GameMessageType.RPC;
		}
	}
	/// <summary>
	/// Has no bit of its own; Deserialize reads it only when RPC is set, taking every field left
	/// after the name.
	/// </summary>
	public string[] RPCArgs { get; set; }

	// private
	private static int _order = 0;
	private StringBuilder _builder;
	private bool? _grounded;
	private NegativeBuffs? _buff;
	private Vector2? _pos;
	private Vector2? _vel;
	private byte? _speed;
	private byte? _combo;
	private sbyte? _facingDir;
	private short? _hp;
	private string _rpcName;

	// Constructors
	public NetGameMessage()
	{
		// Post-increment: the first message built this way gets Order 0, the next 1, and so on,
		// across all instances.
		Order = _order++;
		Type = GameMessageType.DEFAULT;
	}
	public NetGameMessage(int order)
	{
		Order = order;
		Type = GameMessageType.DEFAULT;
	}
	public NetGameMessage(int order, GameMessageType type)
	{
		Order = order;
		Type = type;
	}

	// Methods
	public void Deserialize(byte[] data)
	{
		string d = System.Text.Encoding.ASCII.GetString(data);
		Deserialize(d);
	}

	public void Deserialize(string data)
	{
		// Clears earlier fields so that a reused message keeps no values the new data leaves out.
		Reset();

		string[] d = data.Split(new char[] {','});
		Order = int.Parse(d[0]);
		// Assigned directly, so these bits decide which fields are parsed; the property setters
		// below only set bits that are already present.
		Type = (GameMessageType)short.Parse(d[1]);
		int i = 2;

		// Fields are read in the order SerializeToString writes them, and i advances past each
		// one; too few fields throw IndexOutOfRangeException.
		if (HasType(GameMessageType.GROUNDED_ONLY))
			Grounded = (byte.Parse(d[i++]) == 1);
		if (HasType(GameMessageType.NEGATIVE_BUFF_ONLY))
			NegativeBuff = (NegativeBuffs)byte.Parse(d[i++]);
		if (HasType(GameMessageType.POSITION_ONLY))
		{
			var v = new Vector2();
			// Invariant culture matches the writer, so a '.' decimal separator parses the same
			// under any machine locale.
			v.x = float.Parse(d[i++], CultureInfo.InvariantCulture);
			v.y = float.Parse(d[i++], CultureInfo.InvariantCulture);
			Position = v;
		}
		if (HasType(GameMessageType.VELOCITY_ONLY))
		{
			var v = new Vector2();
			v.x = float.Parse(d[i++], CultureInfo.InvariantCulture);
			v.y = float.Parse(d[i++], CultureInfo.InvariantCulture);
			Velocity = v;
		}
		if (HasType(GameMessageType.SPEED_ONLY))
			Speed = byte.Parse(d[i++]);
		if (HasType(GameMessageType.FACING_DIR_ONLY))
			FacingDirection = sbyte.Parse(d[i++]);
		if (HasType(GameMessageType.HP_ONLY))
			HP = short.Parse(d[i++]);
		if (HasType(GameMessageType.COMBO_ONLY))
			Combo = byte.Parse(d[i++]);
		if (HasType(GameMessageType.RPC))
		{
			// An empty name here clears the RPC bit again through the setter.
			RPCName = d[i++];
			// All remaining fields are arguments; with none, RPCArgs stays null from Reset.
			int rpcArgCount = d.Length - i;
			if (rpcArgCount > 0)
			{
				RPCArgs = new string[rpcArgCount];
				for (int a = 0; a < rpcArgCount; a++)
				{
					RPCArgs[a] = d[i++];
				}
			}
		}
	}

	public string SerializeToString()
	{
		// Empties the reused builder, which is created on the first call.
		if (_builder != null && _builder.Length > 0)
			_builder.Remove(0, _builder.Length);
		else if (_builder == null)
			_builder = new StringBuilder();

		// Example: Order 5, Grounded true and Position (1.5, -2) give "5,<Type as
		// short>,1,1.5,-2".
		_builder.Append(Order);
		_builder.Append(',');
		_builder.Append((short)Type);
		if (Grounded.HasValue)
		{
			_builder.Append(',');
			_builder.Append((byte)(Grounded.Value ? 1 : 0));
		}
		if (NegativeBuff.HasValue)
		{
			_builder.Append(',');
			_builder.Append((byte)NegativeBuff.Value);
		}
		if (Position.HasValue)
		{
			_builder.Append(',');
			_builder.Append(Position.Value.x.ToString(CultureInfo.InvariantCulture));
			_builder.Append(',');
			_builder.Append(Position.Value.y.ToString(CultureInfo.InvariantCulture));
		}
		if (Velocity.HasValue)
		{
			_builder.Append(',');
			_builder.Append(Velocity.Value.x.ToString(CultureInfo.InvariantCulture));
			_builder.Append(',');
			_builder.Append(Velocity.Value.y.ToString(CultureInfo.InvariantCulture));
		}
		if (Speed.HasValue)
		{
			_builder.Append(',');
			_builder.Append(Speed.Value);
		}
		if (FacingDirection.HasValue)
		{
			_builder.Append(',');
			_builder.Append(FacingDirection.Value);
		}
		if (HP.HasValue)
		{
			_builder.Append(',');
			_builder.Append(HP.Value);
		}
		if (Combo.HasValue)
		{
			_builder.Append(',');
			_builder.Append(Combo.Value);
		}
		// A comma inside the name or an argument would split it into extra fields when parsed.
		if (!string.IsNullOrEmpty(RPCName))
		{
			_builder.Append(',');
			_builder.Append(RPCName);
		}
		if (RPCArgs != null && RPCArgs.Length > 0)
		{
			for (int a = 0; a < RPCArgs.Length; a++)
			{
				_builder.Append(',');
				_builder.Append(RPCArgs[a]);
			}
		}


		return _builder.ToString();
	}

	public byte[] SerializeToBytes()
	{
		// ASCII encoding turns any non-ASCII character into '?'.
		return System.Text.Encoding.ASCII.GetBytes(SerializeToString());
	}

	public void Reset()
	{
		Grounded = null;
		NegativeBuff = null;
		Position = null;
		Velocity = null;
		Speed = null;
		FacingDirection = null;
		RPCName = null;
		RPCArgs = null;
		HP = null;
		Combo = null;
		// The null assignments above already clear their bits; this also drops any bits set
		// through the constructor.
		Type = GameMessageType.DEFAULT;
	}

	private bool HasType(GameMessageType type)
	{
		// True only when every bit of type is also set in Type.
		return ((Type & type) == type);
	}
}
