using System.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;
using Assert = System.Diagnostics.Debug;

namespace Assets._Project.Code.Scripts.Utils {
	/// <summary>
	/// An wrapper around some of the Unity Debug methods.
	/// </summary>
	public static class Asrt {
		/// <summary>
		/// Asserts the given value is not null. 
		/// </summary>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		[Conditional("DEBUG")]
		[ContractAnnotation("value:null => halt")]
		public static void NotNull<T>([CanBeNull]T value, [CanBeNull]string msg=null) where T:class {
			if (msg != null) {
				Assert.Assert(value != null, msg);
			} else {
				Assert.Assert(value != null);
			}
		}

		/// <summary>
		/// Asserts the given value is True. 
		/// </summary>
		/// <param name="value">Value.</param>
		[Conditional("DEBUG")]
		[ContractAnnotation("value:false => halt")]
		public static void True(bool value, string msg) {
			Assert.Assert(value, msg);
		}
	}
}
