/*
 * Lays out sprite-based GUI objects as a tree of widgets: each widget scales itself to a unit
 * (pixels, millimetres, parent or root size), anchors itself inside its parent widget's bounds,
 * and can line its widget children up along one axis. Listen feeds the transform and every public
 * layout setting to change listeners whose callbacks mark SpriteGUIController dirty, and
 * UpdateLayout then runs normalization, alignment and child layout depth-first from a widget down.
 * Bounds come from the MeshFilter's shared mesh, or from NonmeshBounds when there is no mesh.
 * DetectCollision does picking by hand, optionally rejecting hits on nearly transparent texels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Beldero.Utils;
using Beldero.Assets.Extensions;
using Beldero.Extensions;

[ExecuteInEditMode]
public class SpriteGUIWidget : MonoBehaviour
{
	#region Enums
	
	public enum Alignments
	{
		None = 0,
		Origin = 1,
		Start = 2,
		Middle = 3,
		End = 4
	}
	
	public enum CoordinateUnits
	{
		None = 0,
		Pixel = 1,
		Millimeter = 2,
		Self = 3,
		Parent = 4,
		Screen = 5
	}
	
	public enum DistributeAxes
	{
		None = 0,
		X = 1,
		Y = 2
	}
	
	public enum DistributeModes
	{
		None = 0,
		Start = 1,
		Middle = 2,
		End = 3,
		Distribute = 4,
		Spread = 5
	}
	
	public enum FitRules
	{
		Width = 0,
		Height = 1,
		Fit = 2,
		FitAspect = 3
	}
	
	#endregion // Enums
	
	#region Listened parameters
	
	#region Normalization
	
	/// <summary>
	/// When set, the template's units, fit rule and scale override this widget's own in
	/// UpdateNormalization, with its scale multiplied by this one's.
	/// </summary>
	public SpriteGUIWidget NormalizationRuleTemplate;
	public CoordinateUnits NormalizationUnitX;
	public CoordinateUnits NormalizationUnitY;
	
	public FitRules   NormalizationFit = FitRules.FitAspect;
	public Vector2    NormalizationScale = Vector2.one;
	
	#endregion // Normalization
	
	#region Alignment

	public Alignments AlignmentX;
	public Alignments AlignmentY;
	
	public CoordinateUnits AlignmentUnitsX;
	public CoordinateUnits AlignmentUnitsY;
	
	public Vector2 AlignmentOffset = Vector2.zero; 
	
	#endregion // Alignment

	#region Origin

	public bool UseOriginX;
	public bool UseOriginY;

	public Vector2 Origin = Vector2.zero;

	#endregion // Origin
	
	#region Distribution
	
	public DistributeAxes DistributeAxis;
	public DistributeModes DistributeMode;
	
	#endregion // Distribution
	
	/// <summary>
	/// When true, normalization writes the computed size into the bounds through SetBounds instead
	/// of changing localScale.
	/// </summary>
	public bool NormalizeBounds;
	public Bounds NonmeshBounds = new Bounds();
	
	#endregion // Listened parameters
	
	/// <summary>
	/// Cached by OnParentChanged; a null parent widget turns off normalization, alignment and
	/// distribution for this widget.
	/// </summary>
	Transform this_parent;
	SpriteGUIWidget this_parent_widget;
	MeshFilter mesh_filter;
	
	#region Listeners
	
	ChangeListener<Vector3> position_listener;
	ChangeListener<Vector3> scale_listener;
	ChangeListener<Transform> parent_listener;
	ChangeListener<int> childcount_listener;
	
	ChangeListener<SpriteGUIWidget>  NormalizationRuleTemplate_listener;
	ChangeListener<CoordinateUnits>  NormalizationUnitX_listener;
	ChangeListener<CoordinateUnits>  NormalizationUnitY_listener;
	ChangeListener<FitRules>         NormalizationFit_listener;
	ChangeListener<Vector2>          NormalizationScale_listener;
	
	ChangeListener<Alignments>    AlignmentX_listener;
	ChangeListener<Alignments>    AlignmentY_listener;
	ChangeListener<CoordinateUnits>  AlignmentUnitsX_listener;
	ChangeListener<CoordinateUnits>  AlignmentUnitsY_listener;
	ChangeListener<Vector2>       AlignmentOffset_listener;
	
	ChangeListener<bool>          UseOriginX_listener;
	ChangeListener<bool>          UseOriginY_listener;
	ChangeListener<Vector2>       Origin_listener;
	
	ChangeListener<bool>          NormalizeBounds_listener;
	ChangeListener<Bounds>        NonmeshBounds_listener;
	
	ChangeListener<DistributeAxes> DistributeAxis_listener;
	ChangeListener<DistributeModes> DistributeMode_listener;
	
	bool listeners_initialized = false;
	
	/// <summary>
	/// Creates a listener only when none exists, so calling InitListeners again from OnEnable keeps
	/// the listeners already built.
	/// </summary>
	void InitListener<T>(ref ChangeListener<T> listener, System.Action on_change)
	{
		if (listener == null)
		{
			listener = new ChangeListener<T>(on_change);
		}
	}

	void InitListeners()
	{
		InitListener<Vector3>(ref position_listener,                             OnSomethingChanged);
		InitListener<Vector3>(ref scale_listener,                                OnSomethingChanged);
		// The parent listener alone uses OnParentChanged, so the cached parent widget is refreshed
		// before the layout is marked dirty.
		InitListener<Transform>(ref parent_listener,                             OnParentChanged);
		InitListener<int>(ref childcount_listener,                               OnSomethingChanged);
		
		InitListener<SpriteGUIWidget>(ref NormalizationRuleTemplate_listener,    OnSomethingChanged);
		InitListener<CoordinateUnits>(ref NormalizationUnitX_listener,           OnSomethingChanged);
		InitListener<CoordinateUnits>(ref NormalizationUnitY_listener,           OnSomethingChanged);
		InitListener<FitRules>(ref NormalizationFit_listener,                    OnSomethingChanged);
		InitListener<Vector2>(ref NormalizationScale_listener,                   OnSomethingChanged);

		InitListener<Alignments>(ref AlignmentX_listener,                        OnSomethingChanged);
		InitListener<Alignments>(ref AlignmentY_listener,                        OnSomethingChanged);
		InitListener<CoordinateUnits>(ref AlignmentUnitsX_listener,              OnSomethingChanged);
		InitListener<CoordinateUnits>(ref AlignmentUnitsY_listener,              OnSomethingChanged);
		InitListener<Vector2>(ref AlignmentOffset_listener,                      OnSomethingChanged);
		
		InitListener<bool>(ref UseOriginX_listener,                              OnSomethingChanged);
		InitListener<bool>(ref UseOriginY_listener,                              OnSomethingChanged);
		InitListener<Vector2>(ref Origin_listener,                               OnSomethingChanged);
		
		InitListener<DistributeAxes>(ref DistributeAxis_listener,                OnSomethingChanged);
		InitListener<DistributeModes>(ref DistributeMode_listener,               OnSomethingChanged);
		
		InitListener<bool>(ref NormalizeBounds_listener,                         OnSomethingChanged);
		InitListener<Bounds>(ref NonmeshBounds_listener,                         OnSomethingChanged);
		
		listeners_initialized = true;
	}
	
	/// <summary>
	/// Passes the current value of each watched transform property and public setting to its
	/// listener, creating the listeners on first use.
	/// </summary>
	void Listen()
	{
		if (!listeners_initialized)
		{
			InitListeners();
		}

		var t = transform;
		
		position_listener.Update(t.localPosition);
		scale_listener.Update(t.localScale);
		parent_listener.Update(t.parent);
		childcount_listener.Update(t.childCount);
		
		NormalizationRuleTemplate_listener.Update(NormalizationRuleTemplate);
		NormalizationUnitX_listener.Update(NormalizationUnitX);
		NormalizationUnitY_listener.Update(NormalizationUnitY);
		NormalizationFit_listener.Update(NormalizationFit);
		NormalizationScale_listener.Update(NormalizationScale);
		
		AlignmentX_listener.Update(AlignmentX);
		AlignmentY_listener.Update(AlignmentY);
		AlignmentUnitsX_listener.Update(AlignmentUnitsX);
		AlignmentUnitsY_listener.Update(AlignmentUnitsY);
		AlignmentOffset_listener.Update(AlignmentOffset);
		
		UseOriginX_listener.Update(UseOriginX);
		UseOriginY_listener.Update(UseOriginY);
		Origin_listener.Update(Origin);
		
		DistributeAxis_listener.Update(DistributeAxis);
		DistributeMode_listener.Update(DistributeMode);
		
		NormalizeBounds_listener.Update(NormalizeBounds);
		NonmeshBounds_listener.Update(NonmeshBounds);
	}
	
	void OnSomethingChanged()
	{
		SpriteGUIController.Instance.SetDirty();
	}
	
	void OnParentChanged()
	{
		// A parent that has no SpriteGUIWidget gives a null this_parent_widget, the same as having
		// no parent at all.
		this_parent = transform.parent;
		
		if (this_parent != null)
		{
			this_parent_widget = this_parent.GetComponent<SpriteGUIWidget>();
		}
		else
		{
			this_parent_widget = null;
		}
		
		SpriteGUIController.Instance.SetDirty();
	}

	#endregion // Listeners

	public void SetBounds(Vector3 center, Vector3 size)
	{
		SetBounds(new Bounds(center,size));
	}

	public void SetBounds(Bounds new_bounds)
	{
		// Only GetBounds reads this field, and only while the MeshFilter has no shared mesh; the
		// layout is marked dirty either way.
		NonmeshBounds   = new_bounds;
		
		SpriteGUIController.Instance.SetDirty();
	}

	/// <summary>
	/// Adds a MeshFilter when none exists, so calling this changes the GameObject's components;
	/// bounds are in local space, before localScale.
	/// </summary>
	public Bounds GetBounds()
	{
		if (mesh_filter == null)
		{
			mesh_filter = GetComponent<MeshFilter>();
			if (mesh_filter == null)
			{
				mesh_filter = gameObject.AddComponent<MeshFilter>();
			}
		}
		if (mesh_filter.sharedMesh == null)
		{
			return NonmeshBounds;
		}
		else
		{
			return mesh_filter.sharedMesh.bounds;
		}
	}

	/// <summary>
	/// Multiplies the corners by localScale. Example: bounds from (-1,-1) to (1,1) with scale (2,3)
	/// become (-2,-3) to (2,3), in the parent's units but still centred on the pivot.
	/// </summary>
	public Bounds GetScaledBounds()
	{
		Bounds b = GetBounds();
		
		Vector3 local_scale = transform.localScale;  
		
		b.min = Vector3.Scale(b.min,local_scale);
		b.max = Vector3.Scale(b.max,local_scale);
		
		return b;
	}
	
	void OnDrawGizmosSelected()
	{
		Bounds b = GetBounds();
		
		// Drawing with the local-to-world matrix puts the local-space bounds in the right place in
		// the scene; the matrix is reset afterwards so later gizmos are not affected.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.green.SetA(0.5f);
		Gizmos.DrawWireCube(b.center,b.size);
		Gizmos.matrix = Matrix4x4.identity;
	}

	void OnEnable()
	{
		InitListeners();
		Listen();
	}
	
	void Start()
	{
		// The collider is disabled so physics does not use it; DetectCollision still reads it for
		// MeshCollider picking.
		if (GetComponent<Collider>() != null)
		{
			GetComponent<Collider>().enabled = false;
		}
		
		Listen();
		
		UpdateLayout();
	}

	void Update()
	{
		// Outside play mode in the editor this does nothing, so property changes made there are
		// not seen here.
		if (Application.isEditor && !Application.isPlaying)
		{
		}
		else
		{
			Listen();
		}
	}

	#region Layout

	/// <summary>
	/// Depth-first over direct children; a child without a widget is skipped along with its whole
	/// subtree.
	/// </summary>
	public void ListenRecursive()
	{
		Listen();
		
		int children_count = transform.childCount;
		for (var i=0;i<children_count;i++)
		{
			var child = transform.GetChild(i);
			var child_widget = child.GetComponent<SpriteGUIWidget>();
			if (child_widget == null)
			{
				continue;
			}
			child_widget.ListenRecursive();
		}
	}
	
	/// <summary>
	/// Inactive or disabled widgets stop here, and their children are not visited either.
	/// </summary>
	public void UpdateLayout()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		if (!enabled)
		{
			return;
		}
		
		// The widget takes its parent's layer, so a subtree ends up on the layer of its topmost
		// object.
		int parent_layer = (transform.parent != null) ? transform.parent.gameObject.layer : gameObject.layer;
		if (parent_layer != gameObject.layer)
		{
			gameObject.layer = parent_layer;
		}
		
		// Normalization runs first because alignment reads GetScaledBounds, which depends on the
		// new scale.
		UpdateNormalization();
		UpdateAlignment();

		// distribute children ...
		bool do_distribute = (DistributeAxis != DistributeAxes.None) && (DistributeMode != DistributeModes.None);
		
		if (do_distribute)
		{
			wrk_child_widgets.Clear();
			wrk_child_positions.Clear();
		}

		int children_count = transform.childCount;
		for (var i=0; i<children_count; i++)
		{
			var child = transform.GetChild(i);
			var child_widget = child.GetComponent<SpriteGUIWidget>();
			
			if (child_widget == null)
			{
				continue;
			}

			// Children lay themselves out before distribution, so their scaled sizes are final
			// when they are placed along the axis.
			child_widget.UpdateLayout();
		
			if (do_distribute)
			{
				wrk_child_widgets.Add(child_widget);
			}
		}
		
		if (do_distribute)
		{
			UpdateDistribution();
		}
	}
	
	/// <summary>
	/// Scratch lists reused on every layout pass to avoid new allocations; only meaningful while a
	/// distribution is running.
	/// </summary>
	List<SpriteGUIWidget> wrk_child_widgets = new List<SpriteGUIWidget>();
	List<float> wrk_child_positions = new List<float>();
	
	/// <summary>
	/// Children are distributed in name order, not sibling order, using culture-sensitive string
	/// comparison.
	/// </summary>
	static Comparison<SpriteGUIWidget> compare_by_name = (SpriteGUIWidget widgetA, SpriteGUIWidget widgetB) => 
	{
		return System.String.Compare(widgetA.name, widgetB.name);
	};
	
	/// <summary>
	/// Places the collected children next to each other along one axis inside this widget's
	/// unscaled bounds; only that axis of each child's localPosition changes.
	/// </summary>
	void UpdateDistribution()
	{
		if (this_parent_widget == null)
		{
			return;
		}
		
		int child_count = wrk_child_widgets.Count;
		if (child_count == 0)
		{
			return;
		}
		
		wrk_child_widgets.Sort(compare_by_name);
		
		var ref_bounds = GetBounds();
		var ref_size = ref_bounds.size;
		
		int axis_index = 0;
		if (DistributeAxis == DistributeAxes.Y)
		{
			axis_index = 1;
		}
		
		float sum_size = 0f;
		for (var i=0; i<wrk_child_widgets.Count; i++)
		{
			var child_widget = wrk_child_widgets[i];
			var child_bounds = child_widget.GetScaledBounds();
			
			// Stores the local position that would put the child's scaled minimum edge at the
			// running total; the mode's offset is added later.
			wrk_child_positions.Add(sum_size - child_bounds.min[axis_index]);
			sum_size += child_bounds.size[axis_index];
		}		
		
		float offset = 0f;
		float spacing = 0f;
		
		switch (DistributeMode)
		{
		case DistributeModes.Start:
			offset = ref_bounds.min[axis_index];
			break;
		case DistributeModes.Middle:
			offset = ref_bounds.center[axis_index] - sum_size*0.5f;
			break;
		case DistributeModes.End:
			offset = ref_bounds.max[axis_index] - sum_size;
			break;
		// Example with child sizes 2, 3, 5 and bounds from 0 to 20: the sum is 10, spacing is 10/2
		// = 5, and the children start at 0, 7 and 15, with the last one ending at 20.
		case DistributeModes.Distribute:
			// A single child is centred in both Distribute and Spread, since the spacing divisor
			// would be zero for Distribute.
			if (child_count == 1)
			{
				offset = ref_bounds.center[axis_index] - sum_size*0.5f;
			}
			else
			{
				spacing = (ref_bounds.size[axis_index] - sum_size) / (child_count - 1);
				offset = ref_bounds.min[axis_index];
			}
			break;
		// Same children under Spread: spacing is 10/4 = 2.5 and the children start at 2.5, 7 and
		// 12.5, leaving 2.5 at each end.
		case DistributeModes.Spread:
			if (child_count == 1)
			{
				offset = ref_bounds.center[axis_index] - sum_size*0.5f;
			}
			else
			{
				spacing = (ref_bounds.size[axis_index] - sum_size) / (child_count + 1);
				offset = ref_bounds.min[axis_index] + spacing;
			}
			break;
		}
		
		for (var i=0; i<child_count; i++)
		{
			var child_widget = wrk_child_widgets[i];
			
			Transform child_trans = child_widget.transform;
			Vector3 child_loc_pos = child_trans.localPosition;
			
			Vector3 child_new_pos = child_loc_pos;
			child_new_pos[axis_index] = wrk_child_positions[i] + offset;
			
			if (child_new_pos != child_loc_pos)
			{
				child_trans.localPosition = child_new_pos;
			}
			
			offset += spacing;
		}
	}
	
	/// <summary>
	/// Origin is a fraction of the scaled bounds. Example: bounds with min -1 and size 2, Origin.x
	/// 0 gives x += 1, so the left edge sits at x; Origin.x 0.5 adds 0, which puts the centre at x.
	/// </summary>
	public void SetPosWithOrigin(float x, float y)
	{
		Bounds bounds = GetScaledBounds();
		if (UseOriginX)
		{
			x += -bounds.size.x * Origin.x - bounds.min.x;
		}
		if (UseOriginY)
		{
			y += -bounds.size.y * Origin.y - bounds.min.y;
		}
		Vector3 loc_pos = new Vector3(x,
										  y,
										  transform.localPosition.z);
		
		
		if (loc_pos != transform.localPosition)
		{
			transform.localPosition = loc_pos;
		}
	}
	
	/// <summary>
	/// Anchors to the start, middle or end of the parent's bounds, which share the child's
	/// localPosition space, adds the unit-converted offset, then applies the origin shift used by
	/// SetPosWithOrigin.
	/// </summary>
	void UpdateAlignment()
	{
		if (this_parent_widget == null)
		{
			return;
		}
		
		if ((AlignmentX == Alignments.None) && (AlignmentY == Alignments.None))
		{
			return;
		}
		
		Bounds parent_bounds      = this_parent_widget.GetBounds();
		Bounds scene_bounds       = SpriteGUIController.Instance.root_widget.GetBounds();
		Bounds scaled_bounds      = GetScaledBounds();
		
		Vector3 loc_pos      = transform.localPosition;
		
		switch (AlignmentX)
		{
		// An axis left at None keeps its current position, so the two axes can be driven
		// separately.
		case Alignments.None:
			break;
		default:
			// The Origin value has no case in the inner switch, so it anchors at the parent's
			// pivot with x starting at 0.
			float x = 0f;
			
			switch (AlignmentX)
			{
			case Alignments.Start:
				x = parent_bounds.min.x;
				break;
			case Alignments.Middle:
				x = parent_bounds.center.x;
				break;
			case Alignments.End:
				x = parent_bounds.max.x;
				break;
			}
			
			float off_x = AlignmentOffset.x;
			// The offset is multiplied by the chosen measure: Pixel has no case and keeps the raw
			// value, Millimeter uses PixelsPerCm / 10, and Screen uses the root widget's bounds.
			switch (AlignmentUnitsX)
			{
			case CoordinateUnits.None:
				off_x  = 0f;
				break;
			case CoordinateUnits.Millimeter:
				off_x *= PlatformUtils.PixelsPerCm * 0.1f;
				break;
			case CoordinateUnits.Self:
				off_x *= scaled_bounds.size.x;
				break;
			case CoordinateUnits.Parent:
				off_x *= parent_bounds.size.x;
				break;
			case CoordinateUnits.Screen:
				off_x *= scene_bounds.size.x;
				break;
			}
			
			x += off_x;
			
			if (UseOriginX)
			{
					x += -scaled_bounds.size.x * Origin.x - scaled_bounds.min.x;
			}
			
			loc_pos.x = x;
			
			break;
		}
		
		switch (AlignmentY)
		{
		case Alignments.None:
			break;
		default:
			float y = 0f;
			
			switch (AlignmentY)
			{
			case Alignments.Start:
				y = parent_bounds.min.y;
				break;
			case Alignments.Middle:
				y = parent_bounds.center.y;
				break;
			case Alignments.End:
				y = parent_bounds.max.y;
				break;
			}

			float off_y = AlignmentOffset.y;
			switch (AlignmentUnitsY)
			{
			case CoordinateUnits.None:
				off_y  = 0f;
				break;
			case CoordinateUnits.Millimeter:
				off_y *= PlatformUtils.PixelsPerCm * 0.1f;
				break;
			case CoordinateUnits.Self:
				off_y *= scaled_bounds.size.y;
				break;
			case CoordinateUnits.Parent:
				off_y *= parent_bounds.size.y;
				break;
			case CoordinateUnits.Screen:
				off_y *= scene_bounds.size.y;
				break;
			}
			
			y += off_y;
			
			if (UseOriginY)
			{
					y += -scaled_bounds.size.y * Origin.y - scaled_bounds.min.y;
			}
			
			loc_pos.y = y;
			
			break;
		}
		
		if (loc_pos != transform.localPosition)
		{
			transform.localPosition = loc_pos;
		}
	}
	
	/// <summary>
	/// Sets localScale so that the bounds measure the target unit. Example: mesh width 2, unitX
	/// Parent, parent width 10, Width fit and scale 1 give a ratio of 10/2 = 5, so the scale
	/// becomes (5,5).
	/// </summary>
	void UpdateNormalization()
	{
		if (this_parent_widget == null)
		{
			return;
		}
		
		CoordinateUnits unitX = NormalizationUnitX;
		CoordinateUnits unitY = NormalizationUnitY;
		FitRules fit          = NormalizationFit;
		Vector2 scale         = NormalizationScale;
		
		if (NormalizationRuleTemplate != null)
		{
			unitX = NormalizationRuleTemplate.NormalizationUnitX;
			unitY = NormalizationRuleTemplate.NormalizationUnitY;
			fit   = NormalizationRuleTemplate.NormalizationFit;
			scale = NormalizationRuleTemplate.NormalizationScale;

			// A template axis left at None falls back to this widget's own unit for that axis.
			if (unitX == CoordinateUnits.None)
			{
				unitX = NormalizationUnitX;
			}
			if (unitY == CoordinateUnits.None)
			{
				unitY = NormalizationUnitY;
			}
			scale.Scale(NormalizationScale);
		}		
		
		if ((unitX == CoordinateUnits.None) &&
			(unitY == CoordinateUnits.None))
		{
			return;
		}
		
		Vector3 cur_scl = transform.localScale;
		Vector3 new_scl = new Vector3(scale.x, scale.y, cur_scl.z);
		
		var mesh_bounds = GetBounds();
		
		float measure_x0 = mesh_bounds.size.x;
		float measure_y0 = mesh_bounds.size.y;
		
		if (NormalizeBounds)
		{
			// With NormalizeBounds set, the ratio is taken against a unit size, so the resulting
			// numbers become the bounds size and localScale is left alone.
			measure_x0 = 1f;
			measure_y0 = 1f;
		}	
		
		float measure_x1 = measure_x0;
		float measure_y1 = measure_y0;
		
		// Serves as one pixel for the Pixel unit and is reused as the scale ratio in the fit
		// switch below.
		float pix = 1f;

		switch (unitX)
		{
		case CoordinateUnits.Pixel:
			measure_x1 = pix;
			break;
		case CoordinateUnits.Millimeter:
			pix = PlatformUtils.PixelsPerCm * 0.1f;
			measure_x1 = pix;
			break;
		case CoordinateUnits.Parent:
			if (this_parent_widget != null)
			{
				var parent_bounds = this_parent_widget.GetBounds();
				measure_x1 = parent_bounds.size.x;
			}
			break;
		case CoordinateUnits.Screen:
			SpriteGUIController controller = SpriteGUIController.Instance;
			var root_bounds = controller.root_widget.GetBounds();
			measure_x1 = root_bounds.size.x;
			break;
		}
		
		switch (unitY)
		{
		case CoordinateUnits.Pixel:
			measure_y1 = 1f;
			break;
		case CoordinateUnits.Millimeter:
			pix = PlatformUtils.PixelsPerCm * 0.1f;
			measure_y1 = pix;
			break;
		case CoordinateUnits.Parent:
			if (this_parent_widget != null)
			{
				var parent_bounds = this_parent_widget.GetBounds();
				measure_y1 = parent_bounds.size.y;
			}
			break;
		case CoordinateUnits.Screen:
			SpriteGUIController controller = SpriteGUIController.Instance;
			var root_bounds = controller.root_widget.GetBounds();
			measure_y1 = root_bounds.size.y;
			break;
		}
		
		// Width and Height apply one axis's ratio to both axes, which keeps the aspect ratio; Fit
		// scales each axis separately; near-zero measures are skipped to avoid dividing by zero.
		switch (fit)
		{
		case FitRules.Width:
			if (measure_x0 > float.Epsilon)
			{
				pix = measure_x1 / measure_x0;
				
				new_scl.x *= pix;
				new_scl.y *= pix;
			}
			break;
		case FitRules.Height:
			if (measure_y0 > float.Epsilon)
			{
				pix = measure_y1 / measure_y0;
				
				new_scl.x *= pix;
				new_scl.y *= pix;
			}
			break;
		case FitRules.Fit:
			if (measure_x0 > float.Epsilon)
			{
				new_scl.x *= measure_x1 / measure_x0;
			}
			if (measure_y0 > float.Epsilon)
			{
				new_scl.y *= measure_y1 / measure_y0;
			}
			break;
		// Takes the smaller ratio so the result fits both limits. Example: mesh 4x2 with an 8x8
		// target gives ratios 2 and 4, so pix is 2 and the scaled size is 8x4.
		case FitRules.FitAspect:
			if ((measure_x0 > float.Epsilon) && (measure_y0 > float.Epsilon))
			{
				pix = Mathf.Min(measure_x1 / measure_x0, measure_y1 / measure_y0);
			}
			else if (measure_x0 > float.Epsilon)
			{
				pix = measure_x1 / measure_x0;
			}
			else if (measure_y0 > float.Epsilon)
			{
				pix = measure_y1 / measure_y0;
			}
			else
			{
				pix = 1f;
			}
			
			new_scl.x *= pix;
			new_scl.y *= pix;
			break;
		}
		
		if (!NormalizeBounds)
		{
			if (cur_scl != new_scl)
			{
				transform.localScale = new_scl;
			}
		}
		else
		{
			var new_bounds = new Bounds(mesh_bounds.center,
			                            new Vector3(new_scl.x, new_scl.y, mesh_bounds.size.z));
			if (mesh_bounds != new_bounds)
			{
				SetBounds(new_bounds);
			}
		}
	}
	#endregion // Layout
	
	#region Collision
	
	public enum CollisionModes
	{
		None,
		Geometry,
		Transparency
	}
	public CollisionModes CollisionMode = CollisionModes.Transparency;
	
	/// <summary>
	/// Returns true when the ray hits this widget in the chosen mode; the distance only limits the
	/// MeshCollider raycast.
	/// </summary>
	public bool DetectCollision(Ray ray, float distance)
	{
		if (CollisionMode == CollisionModes.None)
		{
			return false;
		}
		
		if (!gameObject.activeInHierarchy)
		{
			return false;
		}
		
		// change ray to local space...
		var w2l = transform.worldToLocalMatrix;
		// The world-space copy is kept because MeshCollider.Raycast takes the ray in world space;
		// the local copy is used for the bounds test.
		var world_ray = ray;
			
		ray.origin    = w2l.MultiplyPoint   (ray.origin);
		ray.direction = w2l.MultiplyVector(ray.direction);
		
		Vector2 uv;
		
		var mesh_collider = GetComponent<Collider>() as MeshCollider;
		
		if (mesh_collider != null)
		{
			RaycastHit hit;
			if (!mesh_collider.Raycast(world_ray, out hit, distance))
			{
				return false;
			}
			
			uv = hit.textureCoord;
		}
		else
		{
			// Without a MeshCollider only the ray origin's local x and y are tested, and direction
			// and z are ignored. Example: bounds from (-1,-1) with size (2,2) and origin (0,0.5)
			// give uv (0.5,0.75).
			var bounds = GetBounds();
			Vector3 origin = ray.origin;
			
			uv.x = (origin.x - bounds.min.x) / bounds.size.x;
			uv.y = (origin.y - bounds.min.y) / bounds.size.y;
			
			if ((uv.x < 0f) || (uv.x > 1f) ||
			    (uv.y < 0f) || (uv.y > 1f))
			{
				return false;
			}
		}
		
		if (CollisionMode == CollisionModes.Transparency)
		{
			if (GetComponent<Renderer>() == null)
			{
				return false;
			}
			if (!GetComponent<Renderer>().enabled)
			{
				return false;
			}
			
			var material = GetComponent<Renderer>().sharedMaterial;
			
			var tex = material != null ? material.mainTexture as Texture2D : null;
			
			if (tex != null) 
			{
				try
				{
					// Texels with alpha below 0.25 count as misses.
					Color pixel = tex.GetPixelBilinear(uv.x, uv.y);
					if (pixel.a < 0.25f)
					{
						return false;
					}
				}
				catch(UnityEngine.UnityException)
				{
					if (Debug.isDebugBuild)
					{
						Debug.LogError("GUI widget selection failed: " + name + " has unreadable texture " + tex.name);
					}
				}
			}
		}
		
		return true;
	}
	
	#endregion // Collision
}
