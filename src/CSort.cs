/*
 * Pairs an int value with its index. Equality looks only at the index.
 */
using UnityEngine;

public class CSort {
	public class NonChaosElement : System.IEquatable<NonChaosElement>, System.IComparable<NonChaosElement>{
		public int index;
		public int value;
		public NonChaosElement(int index, int value) {
			this.index = index;
			this.value = value;
		}
		public bool Equals(NonChaosElement el) {
			return el.index == this.index;
		}
		/// <summary>
		/// Orders by value, then by index: (2,5) comes before (7,5).
		/// </summary>
		public int CompareTo(NonChaosElement el) {
			if (value != el.value) {
				return  value - el.value;
			}
			return index - el.index;
		}
	}
}
