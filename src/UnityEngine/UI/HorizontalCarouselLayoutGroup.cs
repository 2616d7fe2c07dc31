namespace UnityEngine.UI
{
	/// <summary>
	/// Layout class that controls the layout of the child objects as a horizontal layout only
	/// </summary>
	[AddComponentMenu("Layout/Horizontal Carousel Layout Group", 150)]
	public class HorizontalCarouselLayoutGroup : AbstractCarouselLayoutGroup
	{
		protected HorizontalCarouselLayoutGroup()
		{
		}

		/// <summary>
		/// The base call gathers the child list before widths are computed.
		/// </summary>
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical()
		{			
			CalcAlongAxis(1, false);			
		}


		public override void SetLayoutHorizontal()
		{			
			SetChildrenAlongAxis(0, false);
		}

		public override void SetLayoutVertical()
		{			
			SetChildrenAlongAxis(1, false);			
		}
	}
}
