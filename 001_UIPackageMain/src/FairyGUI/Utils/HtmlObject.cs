/*
 * Contracts for objects embedded in a RichTextField and for the page context that creates and
 * frees them, with paired calls to get and free image textures.
 */
namespace FairyGUI.Utils
{
	public interface IHtmlObject
	{
		float width { get; }
		float height { get; }
		DisplayObject displayObject { get; }
		HtmlElement element { get; }
		void Create(RichTextField owner, HtmlElement element);
		void SetPosition(float x, float y);
		void Add();
		void Remove();
		void Release();
		void Dispose();
	}

	public interface IHtmlPageContext
	{
		IHtmlObject CreateObject(RichTextField owner, HtmlElement element);
		void FreeObject(IHtmlObject obj);
		NTexture GetImageTexture(HtmlImage image);
		void FreeImageTexture(HtmlImage image, NTexture texture);
	}
}
