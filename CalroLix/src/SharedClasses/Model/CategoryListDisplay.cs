/*
 * Display row for a category list. It has no Table attribute and pairs category fields with a
 * count of food items and icon data.
 */
using SQLite;


namespace SharedClasses.Model
{
    public class CategoryListDisplay
    {
        public int ItemCount { get; set; }  //fooditems count
        public string Description { get; set; }
        public int CategoryId { get; set; }   
        public string Color { get; set; }    
        public string ImgStr { get; set; }  
        public string IconName { get; set; }         
    }
}
