// Stand-in for Unity's UI Toolkit: documents built from .uxml views, buttons and click events; not Unity itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);
    public delegate void EventCallback<in TEventType, in TCallbackArgs>(TEventType evt, TCallbackArgs userArgs);

    public abstract class EventBase { }

    public class ClickEvent : EventBase { }

    public class VisualElement
    {
        public string name;
        public bool visible = true;
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<(Type type, Action<EventBase> call)> callbacks = new List<(Type, Action<EventBase>)>();

        public void Add(VisualElement child) => children.Add(child);

        /// <summary>The first element, this one or below it, with the given name.</summary>
        public VisualElement Q(string name) => this.name == name ? this : children.Select(c => c.Q(name)).FirstOrDefault(e => e != null);

        /// <summary>
        /// Each registration is a new wrapper, so registering the same callback twice makes it run
        /// twice here; Unity registers a callback only once.
        /// </summary>
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase
            => callbacks.Add((typeof(TEventType), e => callback((TEventType)e)));

        public void RegisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback, TUserArgsType userArgs) where TEventType : EventBase
            => callbacks.Add((typeof(TEventType), e => callback((TEventType)e, userArgs)));

        public void SendEvent(EventBase e)
        {
            foreach (var c in callbacks.Where(c => c.type == e.GetType()).ToList()) c.call(e);
        }
    }

    public class TextElement : VisualElement
    {
        public string text;
    }

    public class Button : TextElement { }

    /// <summary>A view read from a .uxml file: ui:Button becomes a Button, anything else a VisualElement.</summary>
    public class VisualTreeAsset : Object
    {
        public string path;

        public VisualElement CloneTree() => Build(XElement.Load(path));

        static VisualElement Build(XElement x)
        {
            VisualElement e = x.Name.LocalName == "Button" ? new Button { text = (string)x.Attribute("text") } : new VisualElement();
            e.name = (string)x.Attribute("name");
            foreach (XElement child in x.Elements()) e.Add(Build(child));
            return e;
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;
        VisualElement root;
        public VisualElement rootVisualElement => root ??= visualTreeAsset.CloneTree();
    }
}
