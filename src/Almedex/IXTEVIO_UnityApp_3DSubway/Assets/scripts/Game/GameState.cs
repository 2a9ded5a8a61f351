/*
 * Wraps a keyed dictionary from DictionaryBaseObject as a typed record of one game entity's state,
 * keeping each field under a short key: id, command name, position, velocity, facing, speed and
 * HP. The Has methods report whether a key is present, and Reset empties the record for reuse.
 */
using UnityEngine;

public class GameState : DictionaryBaseObject
{
    public GameState()
    {
    }

    public int Id
    {
        // Returns -1 when no id has been stored.
        get { return GetInt("id", -1); }
        set { this["id"] = value; }
    }

    public string CommandName
    {
        get { return GetString("c"); }
        set { this["c"] = value; }
    }

    public Vector2 Position
    {
        get { return GetVec2("p", Vector2.zero); }
        // Vectors are stored as plain float arrays, two entries here and three in SetVector3; when
        // the key is absent, GetVec2 falls back to Vector2.zero.
        set { this["p"] = new float[] { value.x, value.y }; }
    }

    public Vector2 Velocity
    {
        get { return GetVec2("v", Vector2.zero); }
        set { this["v"] = new float[] { value.x, value.y }; }
    }

    public sbyte FacingDir
    {
        get { return GetSByte("f"); }
        set { this["f"] = value; }
    }

    public byte Speed
    {
        get { return GetByte("s"); }
        set { this["s"] = value; }
    }

    public short HP
    {
        get { return GetShort("hp"); }
        set { this["hp"] = value; }
    }

    public bool HasVelocity()
    {
        return HasKey("v");
    }

    public bool HasCommand()
    {
        return HasKey("c");
    }

    public bool HasFacingDir()
    {
        return HasKey("f");
    }

    public bool HasPosition()
    {
        return HasKey("p");
    }

    public bool HasSpeed()
    {
        return HasKey("s");
    }

    public void SetVector2(string fieldName, Vector2 value)
    {
        this[fieldName] = new float[] { value.x, value.y };
    }

    public void SetVector3(string fieldName, Vector3 value)
    {
        this[fieldName] = new float[] { value.x, value.y, value.z };
    }

    public void Reset()
    {
        // Clears the stored fields and marks the record as not dirty; a null dictionary is left as
        // it is.
        if (_mainData != null)
            _mainData.Clear();
        IsDirty = false;
    }
}
