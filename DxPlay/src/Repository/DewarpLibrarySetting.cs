using DxPlay;

namespace DxPlay.Repository
{
	/// <summary>
	/// Setting related to DewarpLibrary.
	/// </summary>
	public class DewarpLibrarySetting
	{
		#region Members
		/// <summary>
		/// Current Fisheye single view.
		/// </summary>
		private FisheyeViews m_FisheyeView;

		/// <summary>
		/// Mount type of the camera and user interface.
		/// </summary>
		private MountTypes m_MountType;

		/// <summary>
		/// x scroll for scroll 4r, scroll 1r.
		/// </summary>
		private float m_xScroll;

		/// <summary>
		/// y scroll for scroll 4r, scroll 1r.
		/// </summary>
		private float m_yScroll;

		/// <summary>
		/// scale for zoom 4r and zoom 1r.
		/// </summary>
		private int m_Scale;

		/// <summary>
		/// current selected region. 0 indicates the whole image.
		/// </summary>
		private int m_CurrentRegion;

		/// <summary>
		/// Specifie the scale value when zooming inside selected region, use seperate value for each
		/// panoramic mode as the x-axis range and y-axis range of each mode is different.
		/// </summary>
		private FishEyeScaleValue m_FishEyeScaleValues;

		#endregion


		/// <summary>
		/// DewarpLibrarySetting Constructor.
		/// </summary>
		public DewarpLibrarySetting()
		{
			//reset fish eye view
			m_FisheyeView = FisheyeViews.FISH_EYE; 

			//set default xScroll for dewarp 1r displayPointer
			m_xScroll = 0;

			//set default fish eye scale values
			SetDefaultScaleValuesForZoomingDisplay();
		}

		#region Public Method
		/// <summary>
		/// Gets or Sets m_FisheyeView.
		/// </summary>
		public FisheyeViews FisheyeView
		{
			// The constructor starts this at FISH_EYE, whose zoom is always 1.0.
			get { return m_FisheyeView; }
			set { m_FisheyeView = value; }
		}

		/// <summary>
		/// Gets or Sets m_MountType.
		/// </summary>
		public MountTypes MountType
		{
			get { return m_MountType; }
			set { m_MountType = value; }
		}

		/// <summary>
		/// Gets or Sets xScroll.
		/// </summary>
		public float xScroll
		{
			get { return m_xScroll; }
			set { m_xScroll = value; }
		}

		/// <summary>
		/// Gets or Sets yScroll.
		/// </summary>
		public float yScroll
		{
			get { return m_yScroll; }
			set { m_yScroll = value; }
		}

		/// <summary>
		/// Gets or Sets scale.
		/// </summary>
		public int Scale
		{
			// This is separate from the per-region values in FishEyeScaleValues; the reset methods
			// never change it.
			get { return m_Scale; }
			set { m_Scale = value; }
		}

		/// <summary>
		/// Gets or Sets current.
		/// </summary>
		public int CurrentRegion
		{
			// 0 means the whole image; regions used by the zoom methods run from 1 to 4, or 1 to 9
			// for RECTILINEAR_108R.
			get { return m_CurrentRegion; }
			set { m_CurrentRegion = value; }
		}

		/// <summary>
		/// Gets or Sets fisheye scale value setting.
		/// </summary>
		public FishEyeScaleValue FishEyeScaleValues
		{
			get { return m_FishEyeScaleValues; }
			set { m_FishEyeScaleValues = value; }
		}
		#endregion


		/// <summary>
		/// Get Scale Value For Zooming Display.
		/// </summary>
		/// <param name="currentFisheyeView">current Fisheye View (Corresponding to fisheyeViews in display thread)</param>
		/// <param name="CurrentSelectedRegion">CurrentSelectedRegion</param>
		/// <returns>scale up value</returns>
		public float GetScaleValueForZoomingDisplay(FisheyeViews currentFisheyeView, int CurrentSelectedRegion)
		{
			// Returns the stored zoom for the given view and region, and 1.0 (no zoom) wherever no
			// stored value applies, so the result can always be used as a multiplier.
			switch (currentFisheyeView)
			{
				case (FisheyeViews.FISH_EYE):
				case FisheyeViews.NORMAL_PANORAMA:
				case FisheyeViews.DUAL_PANORAMA:
				case FisheyeViews.CLIPVIEWPANORAMA:
				case FisheyeViews.NO_DEWARP_MODE:
					// These views have no per-region zoom, so they always return 1.0 whatever
					// region is passed.
					return 1.0f; //do nothing for these 5 modes
				case FisheyeViews.RECTILINEAR:
					// The single rectilinear view keeps one zoom value and ignores the region
					// number.
					return FishEyeScaleValues.Scroll_1R;
				case FisheyeViews.RECTILINEAR_4R:
					// Regions are numbered from 1; 0 means the whole image and any other number
					// falls to the default of 1.0.
					switch (CurrentSelectedRegion)
					{
						case 1:
							return FishEyeScaleValues.Scroll_MixedMode_Region1;
						case 2:
							return FishEyeScaleValues.Scroll_MixedMode_Region2;
						case 3:
							return FishEyeScaleValues.Scroll_MixedMode_Region3;
						case 4:
							return FishEyeScaleValues.Scroll_MixedMode_Region4;
						default:
							return 1.0f;
					}

				case FisheyeViews.RECTILINEAR_103R:
					// Region 2 of this view is never zoomed; it always returns 1.0.
					switch (CurrentSelectedRegion)
					{
						case 1:
							return FishEyeScaleValues.Scroll_MixedMode_Region1;
						case 2:
							return 1.0f;
						case 3:
							return FishEyeScaleValues.Scroll_MixedMode_Region3;
						case 4:
							return FishEyeScaleValues.Scroll_MixedMode_Region4;
						default:
							return 1.0f;
					}
				case FisheyeViews.RECTILINEAR_108R:
					switch (CurrentSelectedRegion)
					{
						case 1:
							return FishEyeScaleValues.Scroll_MixedMode_Region1;
						case 2:
							return FishEyeScaleValues.Scroll_MixedMode_Region2;
						case 3:
							return FishEyeScaleValues.Scroll_MixedMode_Region3;
						case 4:
							return FishEyeScaleValues.Scroll_MixedMode_Region4;
						case 5:
							// Region 5 of this view always returns 1.0 and is never read from the
							// stored values.
							return 1.0f;
						case 6:
							return FishEyeScaleValues.Scroll_MixedMode_Region6;
						case 7:
							return FishEyeScaleValues.Scroll_MixedMode_Region7;
						case 8:
							return FishEyeScaleValues.Scroll_MixedMode_Region8;
						case 9:
							return FishEyeScaleValues.Scroll_MixedMode_Region9;
						default:
							return 1.0f;
					}
				default:
					return 1.0f;
			}
		}

		/// <summary>
		/// Set scale up value for zooming display 
		/// </summary>
		/// <param name="currentFisheyeView">current Fisheye View (Corresponding to fisheyeViews in display thread)</param>
		/// <param name="CurrentSelectedRegion">CurrentSelectedRegion</param>
		/// <param name="ZoomValue">new zoom value</param>
		public void SetScaleValueForZoomingDisplay(FisheyeViews currentFisheyeView, int CurrentSelectedRegion, float ZoomValue)
		{
			// Writes go to the same slot that GetScaleValueForZoomingDisplay reads for that view
			// and region, so a value set here is returned there. Views and regions with no slot
			// are ignored, with no error.
			switch (currentFisheyeView)
			{
				case FisheyeViews.RECTILINEAR:
					m_FishEyeScaleValues.Scroll_1R = ZoomValue;
					break;
				case FisheyeViews.RECTILINEAR_4R:
					switch (CurrentSelectedRegion)
					{
						case 1:
							m_FishEyeScaleValues.Scroll_MixedMode_Region1 = ZoomValue;
							break;
						case 2:
							m_FishEyeScaleValues.Scroll_MixedMode_Region2 = ZoomValue;
							break;
						case 3:
							m_FishEyeScaleValues.Scroll_MixedMode_Region3 = ZoomValue;
							break;
						case 4:
							m_FishEyeScaleValues.Scroll_MixedMode_Region4 = ZoomValue;
							break;
					}
					break;
				case FisheyeViews.RECTILINEAR_103R:
					switch (CurrentSelectedRegion)
					{
						case 1:
							m_FishEyeScaleValues.Scroll_MixedMode_Region1 = ZoomValue;
							break;
						case 2:
							// Stores the default 1.0 instead of ZoomValue; the getter returns 1.0
							// for this region in any case.
							m_FishEyeScaleValues.Scroll_MixedMode_Region5 = 1.0f;
							break;
						case 3:
							m_FishEyeScaleValues.Scroll_MixedMode_Region3 = ZoomValue;
							break;
						case 4:
							m_FishEyeScaleValues.Scroll_MixedMode_Region4 = ZoomValue;
							break;
					}
					break;
				case FisheyeViews.RECTILINEAR_108R:
					switch (CurrentSelectedRegion)
					{
						case 1:
							m_FishEyeScaleValues.Scroll_MixedMode_Region1 = ZoomValue;
							break;
						case 2:
							m_FishEyeScaleValues.Scroll_MixedMode_Region2 = ZoomValue;
							break;
						case 3:
							m_FishEyeScaleValues.Scroll_MixedMode_Region3 = ZoomValue;
							break;
						case 4:
							m_FishEyeScaleValues.Scroll_MixedMode_Region4 = ZoomValue;
							break;
						case 5:
							// Region 5 stays at 1.0 whatever ZoomValue is, matching the fixed 1.0
							// the getter returns.
							m_FishEyeScaleValues.Scroll_MixedMode_Region5 = 1.0f;
							break;
						case 6:
							m_FishEyeScaleValues.Scroll_MixedMode_Region6 = ZoomValue;
							break;
						case 7:
							m_FishEyeScaleValues.Scroll_MixedMode_Region7 = ZoomValue;
							break;
						case 8:
							m_FishEyeScaleValues.Scroll_MixedMode_Region8 = ZoomValue;
							break;
						case 9:
							m_FishEyeScaleValues.Scroll_MixedMode_Region9 = ZoomValue;
							break;
					}
					break;
				// Views without per-region zoom store nothing, because their getter always returns
				// 1.0.
				default:
					return;
			}
		}

		/// <summary>
		/// Reset Scale Values for zooming display.
		/// </summary>
		public void SetDefaultScaleValuesForZoomingDisplay()
		{
			// Sets every slot to 1.0, the value that means no zoom. The constructor calls this, so
			// a new instance starts unzoomed in every view and region.
			m_FishEyeScaleValues.Scroll_1R = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region1 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region2 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region3 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region4 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region5 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region6 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region7 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region8 = 1.0f;
			m_FishEyeScaleValues.Scroll_MixedMode_Region9 = 1.0f;
		}

		/// <summary>
		/// Reset scale values for current region for zooming display.
		/// </summary>
		/// <param name="currentFisheyeView"></param>
		/// <param name="CurrentSelectedRegion"></param>
		public void ResetScaleValuesForCurrentRegionForZoomingDisplay(FisheyeViews currentFisheyeView, int CurrentSelectedRegion)
		{
			// Resets only the slot that the same view and region would read or write, leaving the
			// zoom of every other region unchanged.
			float defaultZoomValue = 1.0f;
			switch (currentFisheyeView)
			{
				case FisheyeViews.RECTILINEAR:
					m_FishEyeScaleValues.Scroll_1R = defaultZoomValue;
					break;
				case FisheyeViews.RECTILINEAR_4R:
					switch (CurrentSelectedRegion)
					{
						case 1:
							m_FishEyeScaleValues.Scroll_MixedMode_Region1 = defaultZoomValue;
							break;
						case 2:
							m_FishEyeScaleValues.Scroll_MixedMode_Region2 = defaultZoomValue;
							break;
						case 3:
							m_FishEyeScaleValues.Scroll_MixedMode_Region3 = defaultZoomValue;
							break;
						case 4:
							m_FishEyeScaleValues.Scroll_MixedMode_Region4 = defaultZoomValue;
							break;
					}
					break;
				case FisheyeViews.RECTILINEAR_103R:
					switch (CurrentSelectedRegion)
					{
						case 1:
							m_FishEyeScaleValues.Scroll_MixedMode_Region1 = defaultZoomValue;
							break;
						case 2:
							m_FishEyeScaleValues.Scroll_MixedMode_Region5 = defaultZoomValue;
							break;
						case 3:
							m_FishEyeScaleValues.Scroll_MixedMode_Region3 = defaultZoomValue;
							break;
						case 4:
							m_FishEyeScaleValues.Scroll_MixedMode_Region4 = defaultZoomValue;
							break;
					}
					break;
				case FisheyeViews.RECTILINEAR_108R:
					switch (CurrentSelectedRegion)
					{
						case 1:
							m_FishEyeScaleValues.Scroll_MixedMode_Region1 = defaultZoomValue;
							break;
						case 2:
							m_FishEyeScaleValues.Scroll_MixedMode_Region2 = defaultZoomValue;
							break;
						case 3:
							m_FishEyeScaleValues.Scroll_MixedMode_Region3 = defaultZoomValue;
							break;
						case 4:
							m_FishEyeScaleValues.Scroll_MixedMode_Region4 = defaultZoomValue;
							break;
						case 5:
							m_FishEyeScaleValues.Scroll_MixedMode_Region5 = defaultZoomValue;
							break;
						case 6:
							m_FishEyeScaleValues.Scroll_MixedMode_Region6 = defaultZoomValue;
							break;
						case 7:
							m_FishEyeScaleValues.Scroll_MixedMode_Region7 = defaultZoomValue;
							break;
						case 8:
							m_FishEyeScaleValues.Scroll_MixedMode_Region8 = defaultZoomValue;
							break;
						case 9:
							m_FishEyeScaleValues.Scroll_MixedMode_Region9 = defaultZoomValue;
							break;
					}
					break;
				// Views without per-region zoom have nothing to reset.
				default:
					return;
			}
		}
	}
}
