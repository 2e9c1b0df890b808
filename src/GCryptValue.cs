/*
 * Each value is a reference to a scrambled store, made by a factory chosen once per T. Because
 * only that reference is copied, copies of a set value share one store. A default struct holds no
 * store until its first set. After that the value lives in the store.
 */
using System;

/// <summary>
/// A scrambled value. Copies share one backing store, so a copy taken out of a dictionary or an
/// array writes through to the original. Unset (default) values read default(T), or "" for a
/// string, and get their store on the first set.
/// </summary>
public struct GCryptValue<T>
{
	private static readonly Func<GICryptValue<T>> g_funcCreate = _GetCreate();

	private GICryptValue<T> m_cvValue;

	/// <summary>
	/// Takes a store at once, so copies made before any set still share.
	/// </summary>
	public GCryptValue()
	{
		m_cvValue = g_funcCreate();
		m_cvValue.set(_Default());
	}

	public GCryptValue(T value)
	{
		m_cvValue = g_funcCreate();
		m_cvValue.set(value);
	}

	private GCryptValue(GICryptValue<T> cvValue)
	{
		m_cvValue = cvValue;
	}

	public T value
	{
		get
		{
			if (null == m_cvValue)
				return _Default();
			return m_cvValue.get();
		}
		set
		{
			// Setting an unset copy gives only that copy a store; other copies stay unset.
			if (null == m_cvValue)
				m_cvValue = g_funcCreate();
			m_cvValue.set(value);
		}
	}

	/// <summary>
	/// Wraps an existing store, sharing it instead of copying the value.
	/// </summary>
	public static implicit operator GCryptValue<T>(GICryptValue<T> cvValue)
	{
		return new GCryptValue<T>(cvValue);
	}

	public override string ToString()
	{
		return value.ToString();
	}

	private static T _Default()
	{
		if (typeof(T) == typeof(string))
			return (T)(object)string.Empty;
		return default(T);
	}

	private static Func<GICryptValue<T>> _GetCreate()
	{
		Type type = typeof(T);
		if (type.IsEnum)
			return () => new GCryptValueEnum<T>();
		if (type == typeof(int))			return () => (GICryptValue<T>)(object)new GCryptValueInt32();
		if (type == typeof(float))			return () => (GICryptValue<T>)(object)new GCryptValueFloat();
		if (type == typeof(string))			return () => (GICryptValue<T>)(object)new GCryptValueString();
		if (type == typeof(bool))			return () => (GICryptValue<T>)(object)new GCryptValueBool();
		if (type == typeof(DateTime))		return () => (GICryptValue<T>)(object)new GCryptValueDateTime();
		if (type == typeof(long))			return () => (GICryptValue<T>)(object)new GCryptValueInt64();
		if (type == typeof(short))			return () => (GICryptValue<T>)(object)new GCryptValueInt16();
		if (type == typeof(uint))			return () => (GICryptValue<T>)(object)new GCryptValueUInt32();
		if (type == typeof(ulong))			return () => (GICryptValue<T>)(object)new GCryptValueUInt64();
		if (type == typeof(ushort))			return () => (GICryptValue<T>)(object)new GCryptValueUInt16();
		if (type == typeof(double))			return () => (GICryptValue<T>)(object)new GCryptValueDouble();
		// Unsupported types throw only when a store is first made.
		return () => { throw new NotSupportedException("GCryptValue<" + type.Name + ">"); };
	}
}
