/*
 * Feeds an expandable list where each category is a group and its features are the children.
 * Counts, group and child objects and row contents all index into the same category list. Group
 * position g and child position c therefore always mean categories[g].FeatureList[c].
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using BELRAVIO.PCL.Models;

namespace BELRAVIO.Droid.Adapters
{
    public class FeaturesAdapter : BaseExpandableListAdapter
    {
        private readonly Context context;
        /// <summary>
        /// Kept as given, not copied, so later changes show only after the list is told its data
        /// changed.
        /// </summary>
        private readonly List<Category> categories;

        public FeaturesAdapter(Context context, List<Category> categories, List<Kit> kits)
        {
            this.context = context;
            this.categories = categories;
        }

        public override int GroupCount => categories.Count;

        /// <summary>
        /// Ids are plain positions, unique only within their group, so they are reported as
        /// unstable.
        /// </summary>
        public override bool HasStableIds => false;

        public override int GetChildrenCount(int groupPosition) => categories[groupPosition].FeatureList.Count;

        public override Java.Lang.Object GetGroup(int groupPosition) => categories[groupPosition].Name;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => categories[groupPosition].FeatureList[childPosition].Name;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(Resource.Layout.DetailGroupItem, null);
            view.FindViewById<TextView>(Resource.Id.groupName).Text = categories[groupPosition].Name;
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var feature = categories[groupPosition].FeatureList[childPosition];
            // A recycled child row gets both name and value set again, so no value from another
            // feature is left behind.
            var view = convertView ?? LayoutInflater.From(context).Inflate(Resource.Layout.DetailChildItem, null);
            view.FindViewById<TextView>(Resource.Id.featureName).Text = feature.Name;
            view.FindViewById<TextView>(Resource.Id.featureValue).Text = feature.Value;
            return view;
        }
    }
}
