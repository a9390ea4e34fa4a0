using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
	public class InspectorButtonAttribute : PropertyAttribute
	{
		/// <summary>
		/// Default button width
		/// </summary>
		public static float kDefaultButtonWidth = 80;

		/// <summary>
		/// Name of the method to call 
		/// </summary>
		public readonly string MethodName;

		private float _buttonWidth = kDefaultButtonWidth;
		public float ButtonWidth { get { return _buttonWidth; } set { _buttonWidth = value; } }

		public InspectorButtonAttribute(string MethodName)
		{
			this.MethodName = MethodName;
		}
	}
}
