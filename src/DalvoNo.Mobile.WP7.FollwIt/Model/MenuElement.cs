/*
 * A main menu entry that code identifies only by its Name, such as "settings".
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class MenuElement
    {
        public string Name { get; set; }
    }
}
