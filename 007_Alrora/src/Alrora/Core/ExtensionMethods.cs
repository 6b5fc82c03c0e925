using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using NLog;

namespace Alrora.Core
{
	public static class ExtensionMethods
	{
		public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
		{
			return new HashSet<T>(source);
		}

		public static async Task<string> ReadToEndAsync(this StreamReader reader, int size, CancellationToken cancellationToken)
		{
			StringBuilder sb = new StringBuilder(size);
			// The buffer is capped at 32768 chars. size only sets the builder's initial capacity,
			// not a limit on how much is read.
			int bufferSize = Math.Min(size, 32768);
			char[] buffer = new char[bufferSize];

			int read;

			while((read = await reader.ReadBlockAsync(buffer, 0, bufferSize)) > 0)
			{
				// Cancellation is checked only after each block arrives and is not passed to the
				// read, so a read in progress is not interrupted.
				cancellationToken.ThrowIfCancellationRequested();
				sb.Append(buffer, 0, read);
			}

			return sb.ToString();
		}

		/// <summary>
		/// The result is never longer than maxSize. With ellipses the last three kept characters
		/// give way to "...", e.g. "abcdefgh" with maxSize 6 gives "abc...". With addEllipses,
		/// maxSize must be at least 3.
		/// </summary>
		public static string Truncate(this string theString, int maxSize, bool addEllipses = true)
		{
			if(string.IsNullOrEmpty(theString))
				return theString;

			if(theString.Length <= maxSize)
				return theString;

			if(addEllipses)
				return theString.Substring(0, maxSize - 3) + "...";

			return theString.Substring(0, maxSize);
		}

		/// <summary>
		/// Printers keyed by exact exception type. Concurrent because registration and printing can
		/// run on different threads.
		/// </summary>
		private static readonly ConcurrentDictionary<Type, Action<Exception, StringBuilder>> ExceptionChainExceptions = new ConcurrentDictionary<Type, Action<Exception, StringBuilder>>();

		public static Task IgnoreExceptions(this Task task)
		{
			// Runs only when the task faults. Reading Exception marks the fault as observed, so it
			// is not raised as an unobserved task exception. The original task is returned, not
			// the continuation, so awaiting it still throws.
			task.ContinueWith(IgnoreExceptionsContinuation, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		private static void IgnoreExceptionsContinuation(Task t)
		{
			var _ = t.Exception;
		}

		public static void RegisterExceptionChainException(Type type, Action<Exception, StringBuilder> printExceptionAction)
		{
			// The first printer registered for a type wins. Later registrations for the same type
			// are silently ignored.
			ExceptionChainExceptions.TryAdd(type, printExceptionAction);
		}

		/// <summary>
		/// Tries to properly get an Exception chain, preserving AggregateExceptions and then returning the Exception chain.
		/// This is required since AggregateExceptions don't have a proper InnerException chain. This method builds a string
		/// with a proper structure so that logging can capture all levels of an AggregateException tree properly.
		/// </summary>
		/// <param name="ex">The exception for which to write the exception chain</param>
		/// <param name="includeStackTrace">Should the stacktrace string be included in the result, defaults to false</param>
		public static string GetExceptionChain(this Exception ex, bool includeStackTrace = false)
		{
			if(ex == null)
				return string.Empty;

			try
			{
				// An exception without an inner one is written as a single "[Type] Message" line.
				// An AggregateException with inners has InnerException set to its first inner, so
				// it reaches the branch below.
				if(ex.InnerException == null)
				{
					if(includeStackTrace && !string.IsNullOrEmpty(ex.StackTrace))
						return string.Format("[{0}] {1}\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace);

					return string.Format("[{0}] {1}", ex.GetType().Name, ex.Message);
				}

				var ae = ex as AggregateException;

				var sb = new StringBuilder(includeStackTrace ? 4000 : 2000);

				if(ae != null)
				{
					// If this is an aggregate, go beyond the top level exception, try the inner exceptions
					sb.Append("[AggregateException] ");
					sb.AppendLine(ex.Message);

					if(includeStackTrace && !string.IsNullOrEmpty(ex.StackTrace))
						sb.Append(ex.StackTrace);

					// Every inner of the aggregate is written at level 1, followed by its own
					// InnerException chain. A nested aggregate only shows its first inner, through
					// that chain.
					foreach(var e in ae.InnerExceptions)
						PrintException(e, 1, sb, includeStackTrace);

					return sb.ToString();
				}

				// This is not an aggregate exception, try looping the InnerException Chain
				PrintException(ex, 0, sb, includeStackTrace);
				return sb.ToString();
			}
			catch
			{
				// If formatting fails for any reason, fall back to the framework's own text for
				// the exception.
				return ex.ToString();
			}
		}

		private static void PrintException(Exception ex, int ind, StringBuilder sb, bool includeStackTrace)
		{
			// Two dashes per level plus an arrow: level 1 gives "-->", level 2 gives "---->".
			var indent = new string('-', 2 * ind) + ">";

			// Print exception Type and Message followed each subsequent chain indented by level
			if(ind > 0)
			{
				// Each nested level must start on its own line. An AggregateException header
				// written with AppendLine already ends in one, so no blank line is added.
				if(sb.Length == 0 || sb[sb.Length - 1] != '\n')
					sb.AppendLine();

				sb.Append(indent);
			}

			// Start of this level's own text. The indentation replace below only touches text
			// after this point, so earlier levels are not indented twice.
			int newLinePos = sb.Length;

			sb.Append('[');
			sb.Append(ex.GetType().Name);
			sb.Append("] ");
			sb.Append(ex.Message);

			if(includeStackTrace && !string.IsNullOrEmpty(ex.StackTrace))
			{
				sb.AppendLine();
				sb.Append(ex.StackTrace);
			}

			// A registered printer may append extra details. Lookup is by exact runtime type, so
			// subclasses are not matched. A printer that throws is ignored so the chain is still
			// written, and whatever it appended before throwing stays.
			try
			{
				//From the dictionary populated externally, Get the Action to convert Exceptions of any specific type to StringBuilder, if it exists, use it.
				Action<Exception, StringBuilder> printExceptionAction;
				if(ExceptionChainExceptions.TryGetValue(ex.GetType(), out printExceptionAction))
					printExceptionAction(ex, sb);
			}
			catch
			{ }

			// Prefix every line break written for this level with the indent, so stack trace lines
			// and text from a registered printer line up under the header. The range stops one
			// character short of the end, so a line break that ends this level's text gets no
			// dangling indent. Level 0 is never prefixed.
			if(ind > 0)
				sb.Replace("\n", "\n" + indent, newLinePos, sb.Length - newLinePos - 1);

			// The chain may be quite long, don't want to line to get to long with indenting. MOST of the time, Unhandled Exceptions only have one level.
			if(ind >= 5)
				return;

			// Recursion stops after level 5, so at most six levels of one chain are written and
			// deeper InnerExceptions are dropped.
			if(ex.InnerException != null)
				PrintException(ex.InnerException, ++ind, sb, includeStackTrace);
		}

		public static void Remove<T>(this IList<T> list, Predicate<T> predicate)
		{
			// Iterates over a copy so removing from the list does not break the enumeration.
			foreach(var item in list.ToList())
			{
				if(!predicate(item))
					continue;

				list.Remove(item);
			}
		}

		public static void Remove<T>(this IList<T> list, IList<T> itemsToRemove)
		{
			// Each entry removes at most one occurrence, so duplicates in the list survive unless
			// listed as often.
			foreach(var item in itemsToRemove)
			{
				if(!list.Contains(item))
					continue;
				list.Remove(item);
			}
		}

		public static void ForEachReverse<T>(this LinkedList<T> list, Action<T> action)
		{
			var node = list.Last;

			while(node != null)
			{
				action(node.Value);
				node = node.Previous;
			}
		}

		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach(var item in items)
				action(item);
		}

		public static IEnumerable<TSource> Distinct<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			var uniqueMap = new Dictionary<TResult, TSource>();
			foreach(var item in source)
			{
				var check = selector(item);
				if(uniqueMap.ContainsKey(check))
					continue;

				uniqueMap.Add(check, item);
			}

			// The first item for each key is kept. The result is projected lazily from this
			// dictionary, in its enumeration order.
			return uniqueMap.Select(keyValuePair => keyValuePair.Value);
		}

		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach(var item in items)
				collection.Add(item);
		}

		public static T AddWithReturn<T>(this ICollection<T> collection, T item)
		{
			collection.Add(item);
			return item;
		}

		public static void RemoveAt<T>(this IList<T> collection, Predicate<T> predicate)
		{
			// Only the first matching item is removed.
			int index = -1;
			for(int i = 0; i < collection.Count; i++)
			{
				if(predicate(collection[i]))
				{
					index = i;
					break;
				}
			}

			if(index == -1)
				return;

			collection.RemoveAt(index);
		}

		public static void WriteTo(this Stream source, Stream target)
		{
			WriteTo(source, target, 32768);
		}

		public static void WriteTo(this Stream source, Stream target, int bufferLength)
		{
			byte[] buffer = new byte[bufferLength];
			int read;

			// Copies from the source's current position to its end. Neither stream is flushed,
			// repositioned or disposed.
			while((read = source.Read(buffer, 0, buffer.Length)) > 0)
				target.Write(buffer, 0, read);
		}

		/// <summary>
		///     Outputs a concatenated stringified version of the collection.
		/// </summary>
		public static string Stringify<T>(this IEnumerable<T> items, string separator = ", ")
		{
			var sb = new StringBuilder();

			foreach(var item in items)
			{
				if(sb.Length > 0)
					sb.Append(separator);

				sb.Append(item);
			}

			return sb.ToString();
		}

		public static void Sort<TSource, TValue>(this List<TSource> list, Func<TSource, TValue> selector)
		{
			var comparer = Comparer<TValue>.Default;
			list.Sort((lhs, rhs) => comparer.Compare(selector(lhs), selector(rhs)));
		}

		public static void SortDescending<TSource, TValue>(this List<TSource> list, Func<TSource, TValue> selector)
		{
			var comparer = Comparer<TValue>.Default;
			// The lambda parameters are swapped against the comparison, which reverses the order.
			list.Sort((rhs, lhs) => comparer.Compare(selector(lhs), selector(rhs)));
		}

		/// <summary>
		/// Searches for the specified value and returns the index of its first occurrence in the current string builder.
		/// </summary>
		/// <returns>
		/// The zero-based index of the first occurrence of value in the current string builder, if value is found; otherwise, -1.
		/// </returns>
		/// <param name="value">The string to seek. </param><param name="ignoreCase">true for a case-insensitive search; false to compare case as well.</param>
		public static int IndexOf(this StringBuilder sb, string value, bool ignoreCase )
		{
			return IndexOf(sb, value, 0, 0, ignoreCase);
		}

		/// <summary>
		/// Searches for the specified value beginning at the specified start index and returns the index of its first occurrence in the current string builder.
		/// </summary>
		/// <returns>
		/// The zero-based index of the first occurrence of value in the current string builder, if value is found; otherwise, -1.
		/// </returns>
		/// <param name="value">The string to seek. </param><param name="startIndex">The position to begin the search. If zero, the search begins at the first character. If the value is outside the range of valid indexes for the current string builder, but is equal to the length of the string builder then the search returns -1.</param><param name="ignoreCase">true for a case-insensitive search; false to compare case as well.</param>
		public static int IndexOf(this StringBuilder sb, string value, int startIndex, bool ignoreCase )
		{
			return IndexOf(sb, value, startIndex, 0, ignoreCase);
		}


		/// <summary>
		/// Searches for the specified value beginning at the specified start index and returns the index of its first occurrence in the current string builder.
		/// </summary>
		/// <returns>
		/// The zero-based index of the first occurrence of value in the current string builder, if value is found; otherwise, -1.
		/// </returns>
		/// <param name="value">The string to seek. </param><param name="startIndex">The position to begin the search. If zero, the search begins at the first character. If the value is outside the range of valid indexes for the current string builder, but is equal to the length of the string builder then the search returns -1.</param><param name="maxLength">The number of characters past startIndex to search.</param><param name="ignoreCase">true for a case-insensitive search; false to compare case as well.</param>
		public static int IndexOf(this StringBuilder sb, string value, int startIndex, int maxLength, bool ignoreCase )
		{
			//Use Ordinal searching
			if(startIndex < 0)
				throw new IndexOutOfRangeException(string.Format("IndexOf parameter startIndex is out of range. startIndex = {0}", startIndex));

			// maxLength counts failed start positions. With maxLength m, at most m + 1 positions
			// are tried, and 0 means no limit. Comparison is ordinal per character, with both
			// sides upper-cased by invariant rules when ignoring case.
			int count = 0;
			for(var length = sb.Length - value.Length; startIndex <= length; ++startIndex)
			{
				int i;
				for(i = 0; i < value.Length; ++i)
				{
					var c1 = sb[startIndex + i];
					var c2 = value[i];

					if(ignoreCase)
					{
						c1 = char.ToUpperInvariant(c1);
						c2 = char.ToUpperInvariant(c2);
					}

					if(c1 != c2)
						break;  // One char did not match, next index
				}

				if(i == value.Length)
					return startIndex;

				//Check to see if maxLength is exceeded, continue the loop if not
				if(maxLength > 0 && ++count > maxLength)
					break;
			}

			return -1;
		}


		/// <summary>
		/// Searches for the specified object and returns the index of its last occurrence in the current string builder.
		/// </summary>
		///
		/// <returns>
		/// The zero-based index of the last occurrence of value in the current instance, if value is found; otherwise, -1.
		/// </returns>
		/// <param name="value">The string to seek.</param><param name="ignoreCase">true for a case-insensitive search; false to compare case as well.</param>
		public static int LastIndexOf(this StringBuilder sb, string value, bool ignoreCase )
		{
			//Use Ordinal searching
			if(value.Length > sb.Length)
				return -1;


			return LastIndexOf(sb, value, sb.Length - value.Length, 0, ignoreCase);
		}

		/// <summary>
		/// Searches for the specified object and returns the index of its last occurrence in the current string builder.
		/// </summary>
		///
		/// <returns>
		/// The zero-based index of the last occurrence of value in the current instance, if value is found; otherwise, -1.
		/// </returns>
		/// <param name="value">The string to seek.</param><param name="startIndex">The position to begin the search. If zero, the search begins at the first character. If the value is outside the range of valid indexes for the current string builder, but is equal to the length of the string builder then the search returns -1.</param><param name="ignoreCase">true for a case-insensitive search; false to compare case as well.</param>
		public static int LastIndexOf(this StringBuilder sb, string value, int startIndex, bool ignoreCase )
		{
			return LastIndexOf(sb, value, startIndex, 0, ignoreCase);
		}

		/// <summary>
		/// Searches for the specified object and returns the index of its last occurrence in the current string builder.
		/// </summary>
		///
		/// <returns>
		/// The zero-based index of the last occurrence of value in the current instance, if value is found; otherwise, -1.
		/// </returns>
		/// <param name="value">The string to seek.</param><param name="startIndex">The position to begin the search. If zero, the search begins at the first character. If the value is outside the range of valid indexes for the current string builder, but is equal to the length of the string builder then the search returns -1.</param><param name="maxLength">The number of characters past startIndex to search.</param><param name="ignoreCase">true for a case-insensitive search; false to compare case as well.</param>
		public static int LastIndexOf(this StringBuilder sb, string value, int startIndex, int maxLength, bool ignoreCase)
		{
			if(startIndex < 0)
				throw new IndexOutOfRangeException(string.Format("IndexOf parameter startIndex is out of range. sb.Length = {0}, startIndex = {1}", sb.Length, startIndex));

			// Clamp so a match starting at startIndex still fits. A value longer than the builder
			// makes this negative, and the loop returns -1.
			startIndex = Math.Min(startIndex, sb.Length - value.Length);

			// Scans backward, so the first match found is the last one starting at or before
			// startIndex.
			for(int count = 0; startIndex >= 0; --startIndex)
			{
				int i;
				for(i = 0; i < value.Length; ++i)
				{
					var c1 = sb[startIndex + i];
					var c2 = value[i];

					if(ignoreCase)
					{
						c1 = char.ToUpperInvariant(c1);
						c2 = char.ToUpperInvariant(c2);
					}

					if(c1 != c2)
						break;  // One char did not match, next index
				}

				if(i == value.Length)
					return startIndex;

				//Check to see if maxLength is exceeded, continue the loop if not
				if(maxLength > 0 && ++count > maxLength)
					break;
			}

			return -1;
		}

		public static IEnumerable<int> AllIndexesOf(this string str, string value, StringComparison comparison)
		{
			// Because this is an iterator, this check runs only when enumeration starts, not at
			// the call.
			if(String.IsNullOrEmpty(value))
				throw new ArgumentException("The string to find may not be empty", "value");

			// Each search resumes after the previous match, so overlaps are not reported: "aaaa"
			// with "aa" yields 0 and 2.
			for(int index = 0; ; index += value.Length)
			{
				index = str.IndexOf(value, index, comparison);
				if(index == -1)
					break;
				yield return index;
			}
		}

		/// <summary>
		/// Pulls a count of items, starting at a specific offset index
		/// </summary>
		/// <typeparam name="T">
		/// type inferred from the list passed in
		/// </typeparam>
		/// <param name="list">
		/// The list you want to pull a subset from
		/// </param>
		/// <param name="offset">
		/// The index where you want to pull values from
		/// </param>
		/// <param name="count">
		/// The number of items you want to be pulled
		/// </param>
		/// <returns>
		/// A list with the specified values
		/// </returns>
		public static List<T> SubList<T>(this IList<T> list, int offset, int count)
		{
			var index = -1;
			var j = 0;
			var resultList = new List<T>(Math.Min(list.Count, count));

			foreach(var t in list)
			{
				// skip first elements based on offset
				if(++index < offset)
					continue;

				resultList.Add(t);

				if(++j >= count)
					break;
			}

			return resultList;
		}

		public static bool SequenceEqual<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, TSource, bool> predicate)
		{
			if(first == null)
				throw new ArgumentNullException("first");
			if(second == null)
				throw new ArgumentNullException("second");

			using(var enumerator1 = first.GetEnumerator())
			using(var enumerator2 = second.GetEnumerator())
			{
				while(enumerator1.MoveNext())
				{
					// False as soon as second runs out first or a pair fails the predicate. The
					// check after the loop catches second being longer.
					if(!enumerator2.MoveNext() || !predicate(enumerator1.Current, enumerator2.Current))
						return false;
				}

				if(enumerator2.MoveNext())
					return false;
			}

			return true;
		}

		public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
		{
			if(str == null)
				return null;

			var sb = new StringBuilder();

			int previousIndex = 0;
			// Matches are found left to right with the given comparison and replaced without
			// overlap. Text between matches is copied unchanged.
			var index = str.IndexOf(oldValue, comparison);

			while(index != -1)
			{
				sb.Append(str.Substring(previousIndex, index - previousIndex));
				sb.Append(newValue);
				index += oldValue.Length;

				previousIndex = index;
				index = str.IndexOf(oldValue, index, comparison);
			}

			sb.Append(str.Substring(previousIndex));

			return sb.ToString();
		}

		public static string ExceptChars(this string str, IList<char> toExclude)
		{
			var sb = new StringBuilder();

			foreach(var s in str)
			{
				if(toExclude.Contains(s))
					continue;

				sb.Append(s);
			}

			return sb.ToString();
		}

		public static bool AreEquivalent<TSource>(this IList<TSource> first, IList<TSource> second)
		{
			if(first == null && second == null)
				return true;

			if(first == null || second == null)
				return false;

			if(first.Count != second.Count)
				return false;

			// Items are compared position by position with default equality, so the same items in
			// another order are not equivalent.
			return first.SequenceEqual(second);
		}

		public static void ForEachReverse<T>(this IList<T> array, Action<T> action)
		{
			if(array == null)
				throw new ArgumentNullException("array");

			if(action == null)
				throw new ArgumentNullException("action");

			var count = array.Count;

			for(int i = count - 1; i >= 0; --i)
				action(array[i]);
		}

		public static int Find<T>(this IList<T> thisArray, IList<T> array) where T : IEquatable<T>
		{
			return Find(thisArray, 0, thisArray.Count, array);
		}

		public static int Find<T>(this IList<T> thisArray, int startIndex, IList<T> array) where T : IEquatable<T>
		{
			return Find(thisArray, startIndex, thisArray.Count - startIndex, array);
		}

		public static int Find<T>(this IList<T> thisArray, int startIndex, int count, IList<T> array) where T : IEquatable<T>
		{
			// Check input and early-out
			int count2 = startIndex + count;

			// count2 is the exclusive end of the window starting at startIndex, and a match must
			// lie wholly inside it.
			if(startIndex < 0 || count < 0 || count2 > thisArray.Count)
				throw new ArgumentException(string.Format("this array parameters invalid: this.Length={0}, startIndex={1}, count={2}", thisArray.Count, startIndex, count));

			if(count2 < array.Count)
				return -1;

			if(array.Count == 0)
				throw new ArgumentException("Length of array being searched fro cannot be 0");

			// Look through the text
			for(int i = startIndex, n = startIndex + count - array.Count; i <= n; ++i)
			{
				// See if this is the start of the given text
				int j;
				for(j = 0; j < array.Count; ++j)
				{
					if(!thisArray[i + j].Equals(array[j]))
						break;
				}

				// Return index if complete match
				if(j == array.Count)
					return i;
			}

			// All known data exhausted
			return -1;
		}

		public static int ReverseFind<T>(this IList<T> thisArray, T[] array) where T : IEquatable<T>
		{
			// Searches the whole list. An empty list throws because startIndex becomes -1.
			return ReverseFind(thisArray, thisArray.Count - 1, thisArray.Count, array);
		}

		public static int ReverseFind<T>(this IList<T> thisArray, int startIndex, T[] array) where T : IEquatable<T>
		{
			return ReverseFind(thisArray, startIndex, startIndex + 1, array);
		}

		public static int ReverseFind<T>(this IList<T> thisArray, int startIndex, int count, T[] array) where T : IEquatable<T>
		{
			// Check input and early-out
			var count2 = startIndex - count + 1;

			// The window ends at startIndex inclusive and spans count items back. A match must lie
			// wholly inside it, e.g. startIndex 9, count 10 and a pattern of 3 try starts 7 down
			// to 0.
			if(startIndex < 0 || count < 0 || startIndex - count + 1 < 0 || startIndex >= thisArray.Count)
				throw new ArgumentException(string.Format("this array parameters invalid: this.Length={0}, startIndex={1}, count={2}", thisArray.Count, startIndex, count));

			if(array.Length == 0)
				throw new ArgumentException("Length of array being searched fro cannot be 0");

			if(count < array.Length)
				return -1;

			// Look through the text
			for(int i = startIndex - (array.Length - 1); i >= count2; --i)
			{
				// See if this is the start of the given text
				int j;
				for(j = 0; j < array.Length; ++j)
				{
					if(!thisArray[i + j].Equals(array[j]))
						break;
				}

				// Return index if complete match
				if(j == array.Length)
					return i;
			}

			// All known data exhausted
			return -1;
		}

		public static bool TryParse<T>(this Enum eEnum, Predicate<string> predicate, out T result) where T : struct
		{
			// eEnum only supplies the enum type. The first name accepted by predicate is parsed
			// into T. No match leaves null, and TryParse then returns false.
			var matchedValue = Enum.GetNames(eEnum.GetType()).FirstOrDefault(s => predicate(s));

			return Enum.TryParse(matchedValue, out result);
		}

		public static bool StartsWith<T>(this IList<T> thisArray, IList<T> array)
		{
			if(thisArray.Count < array.Count)
				return false;

			return !array.Where((t, i) => !thisArray[i].Equals(t)).Any();
		}

		public static bool EndsWith<T>(this IList<T> thisArray, IList<T> array)
		{
			return EndsWith(thisArray, thisArray.Count, array);
		}

		public static bool EndsWith<T>(this IList<T> thisArray, int length, IList<T> array)
		{
			// Only the first length items count as the list, e.g. Count 10, length 8 and a pattern
			// of 3 compare items 5 to 7.
			var startIndex = length - array.Count;

			// Check input and early-out
			if(startIndex < 0 || startIndex + array.Count > thisArray.Count)
				throw new ArgumentException(string.Format("this array parameters invalid: this.Length={0}, startIndex={1}", length, startIndex));

			return array.All(t => thisArray[startIndex++].Equals(t));
		}

		public static string GetUnique(this IEnumerable<string> lst, string initialValue)
		{
			var list = lst.ToList();
			// Tries initialValue, then initialValue1 to initialValue99, ignoring case. If all 100
			// are taken, initialValue is returned even though it is in use.
			for(int i = 0; i < 100; i++)
			{
				var val = i == 0
					? initialValue
					: initialValue + i;

				if(!list.Any(s => string.Compare(s, val, StringComparison.InvariantCultureIgnoreCase) == 0))
					return val;
			}

			return initialValue;
		}

		public static string ConvertToUnsecureString(this SecureString securePassword)
		{
			if(securePassword == null)
				throw new ArgumentNullException("securePassword");

			var unmanagedString = IntPtr.Zero;
			try
			{
				unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(securePassword);
				return System.Runtime.InteropServices.Marshal.PtrToStringUni(unmanagedString);
			}
			finally
			{
				// The unmanaged copy is zeroed and freed even if conversion throws. The returned
				// managed string is not cleared.
				System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
			}
		}

		public static string RemoveWhitespace(this string input)
		{
			if(input == null)
				return null;

			var sb = new StringBuilder(input.Length);
			foreach(var s in input)
			{
				// char.IsWhiteSpace also covers Unicode whitespace such as the non-breaking space,
				// not just space, tab and line breaks.
				if(char.IsWhiteSpace(s))
					continue;

				sb.Append(s);
			}

			return sb.ToString();
		}
	}
}
