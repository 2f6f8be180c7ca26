// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the handler that the headless
// platform gives a widget. It keeps the values set on it: setters store, getters return what was
// stored or the widget's declared default, a change raises the widget's matching "...Changed"
// callback, events are accepted. Members that must do work are taken from a WidgetHandler.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Eto.Mac.Forms
{
	public class HandlerProxy : DispatchProxy
	{
		static readonly ConcurrentDictionary<(Type, MethodInfo), MethodInfo> behaviourMethods = new ConcurrentDictionary<(Type, MethodInfo), MethodInfo>();

		static readonly Dictionary<string, object> defaults = new Dictionary<string, object>
		{
			{ "Visible", true }, { "Enabled", true }, { "Resizable", true }, { "Maximizable", true },
			{ "Minimizable", true }, { "ShowInTaskbar", true }, { "ShowHeader", true }, { "AutoSize", true },
			{ "Opacity", 1.0 }, { "SelectedIndex", -1 }, { "MaxValue", 100 }, { "Increment", 1.0 },
			{ "Zoom", 1f }, { "LogicalPixelSize", 1f }, { "Scale", 1f }, { "RealScale", 1f },
			{ "PointsPerPixel", 1f }, { "BitsPerPixel", 32 }, { "IsMain", true },
			{ "Selection", Eto.Forms.Range.FromLength(0, 0) }, { "Checked", false }
		};

		Dictionary<string, object> values = new Dictionary<string, object>();

		internal Type Interface { get; private set; }

		internal WidgetHandler Behaviour { get; private set; }

		public static object Create(Type interfaceType, WidgetHandler behaviour)
		{
			var proxy = (HandlerProxy)DispatchProxy.Create(interfaceType, typeof(HandlerProxy));
			proxy.Interface = interfaceType;
			proxy.Behaviour = behaviour;
			behaviour.Proxy = proxy;
			return proxy;
		}

		internal Widget Widget => Stored("Widget") as Widget;

		internal object Callback => (Widget as ICallbackSource)?.Callback;

		internal object Stored(string name) => values.TryGetValue(name, out var value) ? value : null;

		internal void Store(string name, object value) => values[name] = value;

		/// <summary>
		/// A member that the WidgetHandler does not declare does no platform work here. A getter
		/// returns the stored or default value, a setter or Create only stores, and any other call
		/// returns the default of its type. A real Eto handler would act on a native view instead.
		/// </summary>
		protected override object Invoke(MethodInfo method, object[] args)
		{
			var behaviourMethod = FindBehaviour(method);
			if (behaviourMethod != null)
				return Call(behaviourMethod, Behaviour, args);

			var name = method.Name;
			var type = method.ReturnType;
			if (name.StartsWith("get_", StringComparison.Ordinal) && args.Length == 0)
				return GetValue(name.Substring(4), type);
			if (name.StartsWith("set_", StringComparison.Ordinal) && args.Length == 1)
			{
				SetValue(name.Substring(4), args[0]);
				return null;
			}
			if (name == "Create")
				return CreateValues(method, args);
			// the shared handlers (pens, brushes) keep their values in the object Create returned
			if (name.StartsWith("Get", StringComparison.Ordinal) && args.Length == 1 && BagOf(args[0]) is Dictionary<string, object> bag)
				return bag.TryGetValue(name.Substring(3), out var stored) ? stored : DefaultOf(name.Substring(3), type);
			if (name.StartsWith("Set", StringComparison.Ordinal) && args.Length == 2 && BagOf(args[0]) is Dictionary<string, object> bag2)
			{
				bag2[name.Substring(3)] = args[1];
				return null;
			}
			// indexed values, e.g. TableLayout.SetColumnScale(column, scale) / GetColumnScale(column)
			if (name.StartsWith("Set", StringComparison.Ordinal) && args.Length >= 2 && type == typeof(void))
			{
				SetValue(Key(name.Substring(3), args.Take(args.Length - 1)), args[args.Length - 1]);
				return null;
			}
			if (name.StartsWith("Get", StringComparison.Ordinal) && args.Length >= 1 && type != typeof(void))
				return GetValue(Key(name.Substring(3), args), type);
			return DefaultOf(null, type);
		}

		static object Call(MethodInfo target, object instance, object[] args)
		{
			try
			{
				return target.Invoke(instance, args);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		MethodInfo FindBehaviour(MethodInfo method)
		{
			var behaviourType = Behaviour.GetType();
			var found = behaviourMethods.GetOrAdd((behaviourType, method.IsGenericMethod ? method.GetGenericMethodDefinition() : method), key =>
			{
				var parameters = key.Item2.GetParameters();
				return behaviourType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
					.Where(m => m.DeclaringType != typeof(object) && m.Name == key.Item2.Name && m.IsGenericMethodDefinition == key.Item2.IsGenericMethodDefinition)
					.FirstOrDefault(m => m.GetParameters().Select(p => p.ParameterType.Name).SequenceEqual(parameters.Select(p => p.ParameterType.Name)));
			});
			if (found != null && found.IsGenericMethodDefinition)
				return found.MakeGenericMethod(method.GetGenericArguments());
			return found;
		}

		static string Key(string name, IEnumerable<object> args) => name + "[" + string.Join(",", args) + "]";

		static Dictionary<string, object> BagOf(object widget) => (widget as IControlObjectSource)?.ControlObject as Dictionary<string, object>;

		object CreateValues(MethodInfo method, object[] args)
		{
			var parameters = method.GetParameters();
			var bag = method.ReturnType == typeof(object) ? new Dictionary<string, object>() : values;
			for (int i = 0; i < parameters.Length; i++)
				bag[char.ToUpperInvariant(parameters[i].Name[0]) + parameters[i].Name.Substring(1)] = args[i];
			return method.ReturnType == typeof(object) ? bag : null;
		}

		internal object GetValue(string name, Type type)
		{
			if (values.TryGetValue(name, out var value))
				return value;
			return DefaultOf(name, type);
		}

		internal void SetValue(string name, object value)
		{
			// a Mac text control's text is never null: Eto sets value ?? string.Empty
			if (value == null && name == "Text")
				value = string.Empty;
			var had = values.TryGetValue(name, out var old);
			values[name] = value;
			if (!had && Equals(value, DefaultOf(name, value?.GetType() ?? typeof(object))) || had && Equals(old, value))
				return;
			RaiseChanged(name);
		}

		// A changed value raises the callback a platform raises for it, e.g. Value -> OnValueChanged.
		internal void RaiseChanged(string name)
		{
			var widget = Widget;
			var callback = Callback;
			if (widget == null || callback == null)
				return;
			var raise = callback.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == "On" + name + "Changed" && m.GetParameters().Length == 2
					&& m.GetParameters()[0].ParameterType.IsInstanceOfType(widget)
					&& m.GetParameters()[1].ParameterType == typeof(EventArgs));
			if (raise != null)
				Call(raise, callback, new object[] { widget, EventArgs.Empty });
		}

		internal object DefaultOf(string name, Type type)
		{
			if (type == typeof(void))
				return null;
			if (name != null)
			{
				var widgetType = Widget?.GetType();
				var declared = widgetType?.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.Name == name).Select(p => p.GetCustomAttribute<DefaultValueAttribute>()?.Value).FirstOrDefault(v => v != null);
				if (declared != null && Convertible(declared, type, out var converted))
					return converted;
				if (defaults.TryGetValue(name, out var known) && Convertible(known, type, out converted))
					return converted;
				if (type == typeof(string) && (name.EndsWith("Text", StringComparison.Ordinal) || name == "Title"))
					return string.Empty;
			}
			if (type == typeof(Task))
				return Task.CompletedTask;
			// An async member that nothing handles returns an already completed task holding the
			// default result, so nothing waits on a user, unlike a dialog shown on a Mac, whose
			// task ends only when it closes.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
				return typeof(Task).GetMethod("FromResult").MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { DefaultOf(null, type.GetGenericArguments()[0]) });
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			// a Mac list control has no data store until one is set (EnumDropDown then makes its own)
			if (name == "DataStore")
				return null;
			if (type.IsInterface && type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type) && type.GetGenericArguments().Length == 1)
				return Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()));
			if (type.IsValueType)
				return Activator.CreateInstance(type);
			return null;
		}

		static bool Convertible(object value, Type type, out object converted)
		{
			converted = null;
			if (type.IsInstanceOfType(value))
			{
				converted = value;
				return true;
			}
			var target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsEnum && value.GetType().IsEnum && Enum.GetUnderlyingType(target) == Enum.GetUnderlyingType(value.GetType()))
			{
				converted = Enum.ToObject(target, value);
				return true;
			}
			if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal)) && value.GetType().IsPrimitive)
			{
				converted = Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}
	}
}
