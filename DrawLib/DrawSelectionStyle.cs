using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace DrawLib
{
	/// <summary>
	/// Base class to draw a selection around a drawing object.
	/// 드로잉 개체 주위에 선택 항목을 그리는 기본 클래스입니다.
	/// </summary>
	public abstract class DrawSelectionStyle : MarshalByRefObject
	{
		/// <summary>
		/// Draws the selection around the drawing object.
		/// 그리기 개체 주위에 선택 항목을 그립니다.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2238:ImplementSerializableMethodsCorrectly")]
		public abstract void Draw(Graphics g, DrawObject drawObj);

		public DrawSelectionStyle()
		{
		}
	}
}
