// Stands in for Unity's Android JNI classes (AndroidJavaObject, AndroidJavaClass, AndroidJNI, ...): they reach the plain device in stubs/AndroidDevice.
using System;
using System.Collections.Generic;
using System.Globalization;
using AndroidDevice;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject
	{
		// The device's object: a JavaObject, or a string for a java.lang.String.
		internal object mObject;

		private AndroidJavaObject()
		{
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			mObject = Device.New(className, Unwrap(args));
		}

		public void Call(string methodName, params object[] args)
		{
			Device.Call(mObject, methodName, Unwrap(args));
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Wrap<ReturnType>(Device.Call(mObject, methodName, Unwrap(args)));
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return Wrap<FieldType>(Device.Get(mObject, fieldName));
		}

		public IntPtr GetRawObject()
		{
			return AndroidJNIHelper.Ref(mObject);
		}

		public IntPtr GetRawClass()
		{
			return AndroidJNIHelper.Ref(Device.ClassOf(mObject));
		}

		// Hands the device plain values: the Java object behind each wrapper, a runnable as an Action.
		internal static object[] Unwrap(object[] args)
		{
			return Array.ConvertAll(args, a => a is AndroidJavaObject ? ((AndroidJavaObject) a).mObject
				: a is AndroidJavaRunnable ? new Action((AndroidJavaRunnable) a)
				: a is AndroidJavaProxy ? new JavaObject(((AndroidJavaProxy) a).javaInterface.mClassName) : a);
		}

		internal static T Wrap<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T) (object) (value == null ? null : new AndroidJavaObject { mObject = value });
			return (T) Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass
	{
		internal readonly string mClassName;

		public AndroidJavaClass(string className)
		{
			mClassName = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Device.CallStatic(mClassName, methodName, AndroidJavaObject.Unwrap(args));
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return AndroidJavaObject.Wrap<ReturnType>(Device.CallStatic(mClassName, methodName, AndroidJavaObject.Unwrap(args)));
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return AndroidJavaObject.Wrap<FieldType>(Device.GetStatic(mClassName, fieldName));
		}
	}

	/// <summary>A C# implementation of a Java interface; the device shows it by the interface's name.</summary>
	public class AndroidJavaProxy
	{
		public readonly AndroidJavaClass javaInterface;

		public AndroidJavaProxy(string javaInterface)
		{
			this.javaInterface = new AndroidJavaClass(javaInterface);
		}
	}

#pragma warning disable CS8981 // Unity's own lower-case name
	public struct jvalue
	{
		public IntPtr l;
	}
#pragma warning restore CS8981

	public static class AndroidJNI
	{
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			object[] values = Array.ConvertAll(args, v => AndroidJNIHelper.Deref(v.l));
			return AndroidJNIHelper.Ref(Device.Call(AndroidJNIHelper.Deref(obj), (string) AndroidJNIHelper.Deref(methodID), values));
		}
	}

	public static class AndroidJNIHelper
	{
		// What each raw pointer stands for: pointer n is entry n - 1, and zero is null.
		private static readonly List<object> mRefs = new List<object>();

		internal static IntPtr Ref(object value)
		{
			if (value == null)
				return IntPtr.Zero;
			lock (mRefs)
			{
				mRefs.Add(value);
				return (IntPtr) mRefs.Count;
			}
		}

		internal static object Deref(IntPtr ptr)
		{
			lock (mRefs)
				return ptr == IntPtr.Zero ? null : mRefs[(int) ptr - 1];
		}

		// The method is named by its name alone: the device dispatches on the receiver's class.
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
		{
			return Ref(methodName);
		}

		public static jvalue[] CreateJNIArgArray(object[] args)
		{
			return Array.ConvertAll(AndroidJavaObject.Unwrap(args), a => new jvalue { l = Ref(a) });
		}

		public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
		{
			return (ArrayType) Deref(array);
		}
	}
}
