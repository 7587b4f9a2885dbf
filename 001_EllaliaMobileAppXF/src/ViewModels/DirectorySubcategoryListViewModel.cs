/*
 * Shows the children of a parent category as groups, each listing that child's own subcategories
 * under a leading "All" row, and lets the user filter the groups or pick an entry. Prepare must
 * run first: it stores the navigation parameters, loads the parent's children into
 * _defaultCategories and builds the cached grouped list. Typing into CategorySearchText or running
 * PerformSearchCommand either restores that cache or rebuilds groups from a fresh query per child.
 * Picking an entry through SelectedCategory, or tapping the header, opens the listing screen with
 * parameters built from the chosen category plus the stored country, location and banner.
 */
using System;
using Ellalia.Mobile.AppXF.Models;
using System.Collections.Generic;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Resources;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using Ellalia.Mobile.AppXF.Services;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class DirectorySubcategoryListViewModel : BaseViewModel<DirectoriesListParams>, IBaseViewModel
    {
        /// <summary>
        /// Set in Prepare; its country, where-text and banner are copied into each navigation made
        /// from this screen.
        /// </summary>
        private DirectoryListParams _directoryListParams;
        private VELLELORCategory _parentCategory;
        /// <summary>
        /// Grouped list including the synthetic "All" rows, built in Prepare and reused when the
        /// search text is cleared.
        /// </summary>
        private List<CategoryGroup> _allCategories;
        /// <summary>
        /// Direct children of the parent category; search walks these and re-queries their
        /// subcategories.
        /// </summary>
        private List<VELLELORCategory> _defaultCategories;
        private ICommand _performSearchCommand, _headerCommand;
        private string _categorySearchText;
        private VELLELORCategory _selectedCategory;
        private IList<CategoryGroup> _categoriesList;

        protected override string VmName => "DirectorySubcategoryListViewModel";

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.DirectoryGroupList_BannerTitle;
            ErrorMessage = AppResource.NoResultFound;
            // Stored upper-cased because BuildCategoryList labels each group's first row with it,
            // and SubCategorySelected spots that row by a case-insensitive comparison with the
            // same resource.
            LanguageService.TranslationAll = AppResource.Common_All.ToUpper();
        }

        #region " Private Methods "

        /// <summary>
        /// Runs on every SelectedCategory assignment, including the null written back at its end,
        /// which the first check returns from.
        /// </summary>
        private void SubCategorySelected(VELLELORCategory category)
        {
            if (category == null) return;
            // The synthetic "All" row carries only the parent's id, so the real category is
            // reloaded by that id; choosing ALL in the group of category 12 navigates as category
            // 12 itself.
            if (category.DisplayName.ToLower() == AppResource.Common_All.ToLower())
            {
                category = CategoryService.GetCategoryDB(category.CategoryId);
            }
            // An empty where-text is passed on as null, and both the display and what-text take
            // the category's name.
            var listParams = new DirectoryListParams()
            {
                CountryName = _directoryListParams.CountryName,
                SearchDisplayText = category.DisplayName,
                SearchWhatText = category.DisplayName,
                SearchWhereText = string.IsNullOrEmpty(_directoryListParams.SearchWhereText) ? null : _directoryListParams.SearchWhereText,
                BannerImageName = _directoryListParams.BannerImageName,
                CategoryId = category.CategoryId
            };

            NavigationService.Navigate<DirectoryListingListViewModel, DirectoryListParams>(listParams);

            // Clearing the selection lets the same row be tapped again; the setter re-enters this
            // method with null, which returns at once.
            SelectedCategory = null;
        }

        public override void Prepare(DirectoriesListParams parameter)
        {
            _directoryListParams = parameter.DirectoryListParams;
            _parentCategory = parameter.ParentCategory;
            // The banner image doubles as the header's left image.
            LeftImageHeader = _directoryListParams.BannerImageName;

            // A search display text from the incoming parameters takes priority over the parent's
            // own name in the header.
            string parentDisplayName = parameter.DirectoryListParams.SearchDisplayText ?? _parentCategory.DisplayName;
            HeaderTitle = parentDisplayName;

            // Only direct children are loaded here; their subcategories are fetched per child in
            // BuildCategoryList.
            _defaultCategories = CategoryService.GetCategoriesDB(_parentCategory.CategoryId);

            BuildCategoryList(_defaultCategories);
        }

        public override void MainMenuButtonPressed(string code)
        {
            // The "clear" code empties the search text, whose setter then restores the full list;
            // other codes go to the base handling.
            if (code.Equals("clear"))
                CategorySearchText = "";
            else
                base.MainMenuButtonPressed(code);
        }
        #endregion

        #region " Search "
        /// <summary>
        /// Keeps, per default child, only subcategories whose name contains the query
        /// case-insensitively, so "bak" keeps "Bakery" but drops "Butcher"; a child with no match
        /// yields no group and these groups carry no "All" row. No match at all sets CategoriesList
        /// to null, and an empty default list leaves it unchanged.
        /// </summary>
        private void SearchQueryText(string query)
        {
            List<CategoryGroup> newCatList = new List<CategoryGroup>();

            if (_defaultCategories.Any())
            {
                foreach (VELLELORCategory category in _defaultCategories)
                {
                    var categoriesList = CategoryService.GetCategoriesDB(category.CategoryId).Where(p =>
                          p.DisplayName.ToLower().Contains(query.ToLower())).ToList();

                    if (categoriesList?.Count > 0)
                        newCatList.Add(new CategoryGroup(category.DisplayName, categoriesList));
                }
                CategoriesList = newCatList?.Count > 0 ? newCatList : null;
            }
        }
        #endregion

        #region " Build Data "
        private void BuildCategoryList(List<VELLELORCategory> categories)
        {
            if (categories.Any())
            {
                // Created lazily and appended to rather than replaced.
                if (_allCategories == null) _allCategories = new List<CategoryGroup>();

                foreach (VELLELORCategory parentCat in categories)
                {
                    var subCatList = CategoryService.GetCategoriesDB(parentCat.CategoryId);
                    // The "All" row reuses the parent's id with sort order 0 and sits first, so
                    // choosing it stands for the whole group.
                    subCatList.Insert(0, new VELLELORCategory()
                    {
                        DisplayName = LanguageService.TranslationAll,
                        CategoryId = parentCat.CategoryId,
                        SortOrder = 0
                    });
                    _allCategories.Add(new CategoryGroup(parentCat.DisplayName, subCatList));
                }
                CategoriesList = _allCategories;
            }
        }


        #endregion

        #region " Commands "

        /// <summary>
        /// Created on first access and kept in the field, so bindings receive the same command
        /// instance each time.
        /// </summary>
        public ICommand PerformSearchCommand => _performSearchCommand = _performSearchCommand ??
                new MvxCommand<string>(SearchCommandPressed);

        /// <summary>
        /// A header tap navigates as if the parent category itself had been chosen.
        /// </summary>
        public ICommand HeaderCommand => _headerCommand = _headerCommand ??
                    new MvxCommand(HeaderClicked);


        /// <summary>
        /// Null, empty or whitespace-only queries restore the unfiltered groups; anything else runs
        /// a fresh filter against the category service.
        /// </summary>
        public void SearchCommandPressed(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                // A copy is handed out so the view never holds the cached full list itself; a
                // category without children has no list.
                CategoriesList = _allCategories?.ToList();
            }
            else
            {
                SearchQueryText(query);
            }
        }

        public void HeaderClicked()
        {
            SubCategorySelected(_parentCategory);
        }

        #endregion
        #region " Public Properties "

        public string CategorySearchText
        {
            get => _categorySearchText;
            set
            {
                // The value is stored before searching, and every change, including the empty
                // string from "clear", re-runs the search.
                SetProperty(ref _categorySearchText, value);
                SearchCommandPressed(value);
            }
        }

        public VELLELORCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // Assigning a category starts navigation immediately, with no separate confirm
                // step.
                SetProperty(ref _selectedCategory, value);
                SubCategorySelected(_selectedCategory);
            }
        }

        /// <summary>
        /// Null before Prepare builds it and after a search with no match.
        /// </summary>
        public IList<CategoryGroup> CategoriesList
        {
            get => _categoriesList;
            set => SetProperty(ref _categoriesList, value);
        }
        #endregion
    }
}
