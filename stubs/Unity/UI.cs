// Stand-in for Unity's uGUI (UnityEngine.UI) and the drag interfaces of UnityEngine.EventSystems.
// The widgets hold their values; nothing is drawn. A ToggleGroup keeps one toggle on unless switch-off is allowed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class PointerEventData {
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 delta { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public Canvas canvas {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Canvas c = t.gameObject.GetComponent<Canvas>();
					if (c != null) return c;
				}
				return null;
			}
		}
		/// <summary>
		/// An empty body in this stub, unlike Unity, which queues the graphic to rebuild its
		/// vertices.
		/// </summary>
		public virtual void SetVerticesDirty() { }
		protected virtual void OnFillVBO(List<UIVertex> vbo) { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		[SerializeField] string m_Text = "";
		[SerializeField] FontStyle m_FontStyle;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
	}

	public class Image : MaskableGraphic {
		[SerializeField] Sprite m_OverrideSprite;
		public Sprite overrideSprite { get { return m_OverrideSprite; } set { m_OverrideSprite = value; } }
	}

	public class Selectable : UIBehaviour {
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Image m_Image;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		// Unset, it is the Image on the same object (the editor's default target graphic).
		public Image image { get { return m_Image ?? GetComponent<Image>(); } set { m_Image = value; } }
	}

	public class Button : Selectable { }

	public class InputField : Selectable {
		[SerializeField] string m_Text = "";
		public Text textComponent;
		public string text {
			get { return m_Text; }
			set {
				m_Text = value ?? "";
				if (textComponent != null) textComponent.text = m_Text;
			}
		}
	}

	public class Slider : Selectable {
		[SerializeField] float m_Value;
		/// <summary>
		/// Any number is stored as given here, unlike Unity's Slider, which clamps the value to its
		/// minimum and maximum (0 to 1 by default) and calls onValueChanged when the value changes.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = value; } }
	}

	public class Toggle : Selectable {
		public class ToggleEvent : Events.UnityEvent<bool> { }

		public Graphic graphic;
		// Invoked with the new value whenever isOn changes, also for a toggle that its group turns off.
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] ToggleGroup m_Group;
		[SerializeField] internal bool m_IsOn;
		public ToggleGroup group {
			get { return m_Group; }
			set { m_Group = value; if (value != null && m_IsOn && IsActive()) value.TurnOffOthers(this); }
		}
		public bool isOn {
			get { return m_IsOn; }
			set {
				bool was = m_IsOn;
				m_IsOn = value;
				if (m_Group != null && IsActive() && (value || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))) {
					m_IsOn = true;
					m_Group.TurnOffOthers(this);
				}
				if (m_IsOn != was) onValueChanged.Invoke(m_IsOn);
			}
		}
	}

	public class ToggleGroup : UIBehaviour {
		[SerializeField] bool m_AllowSwitchOff;
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
		IEnumerable<Toggle> Members { get { return Engine.Live<Toggle>().Where(t => t.group == this && t.IsActive()); } }
		public IEnumerable<Toggle> ActiveToggles() { return Members.Where(t => t.isOn).ToList(); }
		public bool AnyTogglesOn() { return Members.Any(t => t.isOn); }
		internal void TurnOffOthers(Toggle on) {
			foreach (Toggle t in Members.ToList()) {
				if (t != on && t.m_IsOn) {
					t.m_IsOn = false;
					t.onValueChanged.Invoke(false);
				}
			}
		}
	}

	public class ScrollRect : UIBehaviour {
		[SerializeField] RectTransform m_Content;
		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
	}

	public abstract class LayoutGroup : UIBehaviour { }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
