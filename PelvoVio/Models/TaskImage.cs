/*
 * A task image: the service's text form and task name, plus a MediaFile and an ImageSource for
 * display.
 */
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace PelvoVio.Models
{
    public class TaskImage
    {
        public string ImageData { get; set; }
        public string TaskName { get; set; }
        public MediaFile mediaFile { get; set; }
        public ImageSource imageSource { get; set; }
    }
}
