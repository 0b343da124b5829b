namespace XUtils.Others;

public class VisualTreeUtils01
{
    /// <summary>
    /// All elements of type T below element, at any depth.
    /// </summary>
    public static List<T> FindVisualChildren<T>(Element element, Element root) where T : Element
    {
        var list = new List<T>();
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            if (child is T t) list.Add(t);
            list.AddRange(FindVisualChildren<T>(child, root));
        }
        return list;
    }
}
