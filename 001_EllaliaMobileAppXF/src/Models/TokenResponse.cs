namespace Ellalia.Mobile.AppXF.Models
{

}
