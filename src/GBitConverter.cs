/*
 * Keeps short, int, long, their unsigned forms, float, double, bool, string, enum and DateTime
 * values in GICryptValue subclasses that add no fields of their own and use the base's m_szKey
 * and, for text, m_szValue. Each set turns the value into bytes, with BitConverter or with
 * Encoding.Default for text. It then draws a new one-byte key and passes the bytes to _Encrypt.
 * Each get converts the bytes from _Decrypt back with the matching reader, then calls _Reset. Both
 * directions use the same BitConverter pair, so byte order matches on one machine.
 */
using UnityEngine;

public class GCryptValueInt16 : GICryptValue<short>
{
    public GCryptValueInt16() {}

    public override short get()
    {
        short value = System.BitConverter.ToInt16(_Decrypt(), 0);
        // The value is decoded into a local before _Reset runs, so the result no longer depends on
        // the bytes _Decrypt returned.
        _Reset();
        return value;
    }

    public override void set(short value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        // Random.Range with int bounds excludes the upper bound, so the key is drawn from 1 to 255
        // and is never 0. A new key is drawn on every set, in every class below.
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueInt32 : GICryptValue<int>
{
    public GCryptValueInt32() {}

    public override int get()
    {
        int value = System.BitConverter.ToInt32(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(int value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueInt64 : GICryptValue<long>
{
    public GCryptValueInt64() {}

    public override long get()
    {
        long value = System.BitConverter.ToInt64(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(long value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueUInt16 : GICryptValue<ushort>
{
    public GCryptValueUInt16() {}

    public override ushort get()
    {
        ushort value = System.BitConverter.ToUInt16(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(ushort value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueUInt32 : GICryptValue<uint>
{
    public GCryptValueUInt32() {}

    public override uint get()
    {
        uint value = System.BitConverter.ToUInt32(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(uint value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueUInt64 : GICryptValue<ulong>
{
    public GCryptValueUInt64() {}

    public override ulong get()
    {
        ulong value = System.BitConverter.ToUInt64(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(ulong value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueFloat : GICryptValue<float>
{
    public GCryptValueFloat() {}

    public override float get()
    {
        float value = System.BitConverter.ToSingle(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(float value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueDouble : GICryptValue<double>
{
    public GCryptValueDouble() {}

    public override double get()
    {
        double value = System.BitConverter.ToDouble(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(double value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueBool : GICryptValue<bool>
{
    public GCryptValueBool() {}

    public override bool get()
    {
        // GetBytes(bool) yields a single byte, and ToBoolean reads index 0, treating any non-zero
        // byte as true.
        bool value = System.BitConverter.ToBoolean(_Decrypt(), 0);
        _Reset();
        return value;
    }

    public override void set(bool value)
    {
        byte[] bytes = System.BitConverter.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueString : GICryptValue<string>
{
    public GCryptValueString() {}

    public override string get()
    {
        // m_szValue stays null until a non-empty string is set, so an unset or emptied value
        // returns string.Empty without decrypting.
        if (m_szValue == null)
            return string.Empty;
        // Encoding.Default is used both here and in set, so the bytes are decoded with the
        // encoding that produced them.
        string value = System.Text.Encoding.Default.GetString(_Decrypt());
        _Reset();
        return value;
    }

    public override void set(string value)
    {
        // Null and empty input are both stored as no data with key 0, so a later get returns
        // string.Empty for either, and null does not come back as null.
        if (string.IsNullOrEmpty(value))
        {
            m_szValue = null;
            m_szKey = 0;
            return;
        }
        
        byte[] bytes = System.Text.Encoding.Default.GetBytes(value);
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueEnum<T> : GICryptValue<T>
{
    public GCryptValueEnum() {}

    public override T get()
    {
        int data = System.BitConverter.ToInt32(_Decrypt(), 0);
        // The enum travels as the four bytes of Convert.ToInt32. Unboxing the boxed int straight
        // to T succeeds only when T is int or an enum whose underlying type is int; an enum backed
        // by byte, for example, makes this cast throw InvalidCastException.
        T value = (T)((object)data);
        _Reset();
        return value;
    }

    public override void set(T value)
    {
        byte[] bytes = System.BitConverter.GetBytes(System.Convert.ToInt32(value));
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}

public class GCryptValueDateTime : GICryptValue<System.DateTime>
{
    public GCryptValueDateTime() {}

    public override System.DateTime get()
    {
        // default(DateTime) is returned when no bytes are held.
        if (m_szValue == null)
            return default(System.DateTime);
        string strTime = System.Text.Encoding.Default.GetString(_Decrypt());
        _Reset();
        return System.Convert.ToDateTime(strTime);
    }

    public override void set(System.DateTime value)
    {   
        // The date is stored as the text of DateTime.ToString() in the current culture, and
        // Convert.ToDateTime reads it back in the current culture. The default format shows whole
        // seconds, so fractions of a second and the DateTime Kind are not carried over.
        byte[] bytes = System.Text.Encoding.Default.GetBytes(value.ToString());
        m_szKey = (byte)UnityEngine.Random.Range(1,256);
        _Encrypt(bytes);
    }
}
