/*
 * StringsEqual is 0, so an unset result reads as equal.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using Alrora.Share;
using Alrora.Core;

namespace Alrora.Share
{
	public enum DiffResults
	{
		StringsEqual,
		DiffSuccess,
		DiffFail
	}
}
