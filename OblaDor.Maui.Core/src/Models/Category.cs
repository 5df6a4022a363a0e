/*
 * A category that can contain child categories, forming a tree. The copy constructor recurses
 * through categories, so the whole tree is copied. ToString prints only this node's scalar fields,
 * not its children.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Category
    {
        public Category[]?      categories      { get; set; }
        public int?             categoryId      { get; set; }
        public string?          categoryName    { get; set; }
        public string?          displayName     { get; set; }
        public int?             parentId        { get; set; }

        public Category()
        {
        }

        // Copy constructor
        public Category(Category category)
        {
            // The recursion goes as deep as the tree. A null child array stays null, and an empty
            // one becomes a new empty array.
            if(category.categories != null )
            {
                List<Category> categories = [];

                foreach (var cat in category.categories)
                {
                    categories.Add(new Category(cat));
                }

                this.categories = categories.ToArray();
            }

            categoryId      = category.categoryId;
            categoryName    = category.categoryName;
            displayName     = category.displayName;
            parentId        = category.parentId;
        }

        public override string ToString()
        {
            return $"categoryId: {categoryId} categoryName: {categoryName} displayName: {displayName} parentId: {parentId}";
        }
    }
}
