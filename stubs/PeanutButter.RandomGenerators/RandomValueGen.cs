// Stand-in for the PeanutButter.RandomGenerators package: the few RandomValueGen calls the tests
// use (random alpha strings, random TimeSpans, and GetRandom<T> filling an object's public
// writable properties with random values), built on System.Random.
using System;
using System.Reflection;
using System.Text;

namespace PeanutButter.RandomGenerators
{
    public static class RandomValueGen
    {
        private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const int MaxDepth = 3;

        private static readonly Random Random = new Random();

        /// <summary>Random letters; length between minLength and maxLength (inclusive).</summary>
        public static string GetRandomAlphaString(int minLength = 1, int maxLength = 32)
        {
            if (minLength < 0) minLength = 0;
            if (maxLength < minLength) maxLength = minLength + 32;
            var length = NextInt(minLength, maxLength);
            var sb = new StringBuilder(length);
            for (var i = 0; i < length; i++)
                sb.Append(Letters[NextInt(0, Letters.Length - 1)]);
            return sb.ToString();
        }

        /// <summary>Random TimeSpan between minValue and maxValue (inclusive).</summary>
        public static TimeSpan GetRandomTimeSpan(TimeSpan minValue, TimeSpan maxValue)
        {
            if (maxValue < minValue) { var t = minValue; minValue = maxValue; maxValue = t; }
            double fraction;
            lock (Random) fraction = Random.NextDouble();
            var range = maxValue.Ticks - minValue.Ticks;
            return TimeSpan.FromTicks(minValue.Ticks + (long)(range * fraction));
        }

        /// <summary>
        /// Creates T with its public parameterless constructor and fills its public writable
        /// properties with random values (nested classes too, to a small depth).
        /// </summary>
        public static T GetRandom<T>() where T : new()
        {
            object result = new T(); // boxed, so structs get filled too
            Fill(result, 0);
            return (T)result;
        }

        private static void Fill(object target, int depth)
        {
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanWrite || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                    continue;
                if (!TryCreateValue(property.PropertyType, depth, out var value))
                    continue;
                try
                {
                    property.SetValue(target, value);
                }
                catch (TargetInvocationException)
                {
                    // A setter that rejects random input (e.g. one that parses text) keeps its value.
                }
            }
        }

        private static bool TryCreateValue(Type type, int depth, out object value)
        {
            value = null;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying == typeof(bool)) value = NextInt(0, 1) == 1;
            else if (underlying == typeof(string)) value = GetRandomAlphaString(8, 16);
            else if (underlying == typeof(int)) value = NextInt(1, 1000);
            else if (underlying == typeof(long)) value = (long)NextInt(1, 100000);
            else if (underlying == typeof(short)) value = (short)NextInt(1, 1000);
            else if (underlying == typeof(byte)) value = (byte)NextInt(1, 255);
            else if (underlying == typeof(decimal)) value = NextInt(100, 100000) / 100m;
            else if (underlying == typeof(double)) value = NextInt(100, 100000) / 100d;
            else if (underlying == typeof(float)) value = NextInt(100, 100000) / 100f;
            else if (underlying == typeof(Guid)) value = Guid.NewGuid();
            else if (underlying == typeof(TimeSpan)) value = GetRandomTimeSpan(TimeSpan.Zero, TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
            else if (underlying == typeof(DateTime)) value = DateTime.Today.AddDays(NextInt(-365, 365)).AddSeconds(NextInt(0, 86399));
            else if (underlying.IsEnum)
            {
                var values = Enum.GetValues(underlying);
                if (values.Length == 0) return false;
                value = values.GetValue(NextInt(0, values.Length - 1));
            }
            else if (underlying.IsClass && !underlying.IsAbstract && depth < MaxDepth &&
                     underlying.GetConstructor(Type.EmptyTypes) != null)
            {
                try { value = Activator.CreateInstance(underlying); }
                catch (TargetInvocationException) { return false; }
                Fill(value, depth + 1);
            }
            else return false;
            return true;
        }

        private static int NextInt(int minInclusive, int maxInclusive)
        {
            lock (Random) return Random.Next(minInclusive, maxInclusive + 1);
        }
    }
}
