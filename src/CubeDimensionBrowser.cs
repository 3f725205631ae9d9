/*
 * Shows the schema of the OLAP manager's current cube as a tree of measures, KPIs, dimensions with
 * their hierarchies and levels, and named sets, and lets the user move items onto and off the
 * manager's data axes. RebuildTree rebuilds the whole tree when the manager raises
 * DataSchemaChanged. UpdateHiddenItems runs after every rebuild and on each
 * DataAxisDimensionsChanged, and decides each node's font: the regular font held in drawFont for
 * items not on any axis, and the control's bold base font for placed items and for containers with
 * placed descendants. Double-clicking adds or removes the selected item through axis descriptors.
 * Dragging a node starts a drag that carries its Tag, and dropping a DimensionDescriptor onto the
 * control removes it from the axes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Dundas.Olap;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;

namespace Dundas.Olap.WinUIControls {

	/// <summary>
	/// Tree nodes carry the schema object they show in Tag, and untagged nodes are display or group
	/// folders. The placement logic relies on this: the insert positions, HasCheckedChild and the
	/// folder lookups all tell folders apart from items by a null Tag.
	/// </summary>
	[ToolboxBitmap(typeof(CubeDimensionBrowser), "OLAP-DimensionBrowser.ico"),
	Description("Dundas OLAP Cube Dimension Browser UI control.")]
	public class CubeDimensionBrowser : TreeView {

		/// <summary>
		/// The only source of schema and axis data, always assigned through the OlapManager
		/// property so its three event subscriptions follow the instance.
		/// </summary>
		private OlapManager olapManager = null;

		/// <summary>
		/// The regular, non-bold font. A node whose NodeFont is this exact instance counts as not
		/// placed on an axis, and HasCheckedChild and OnDoubleClick compare against it by
		/// reference.
		/// </summary>
		private Font drawFont = null;

		/// <summary>
		/// The axis that double-clicked levels and named sets are added to. On SlicerAxis the
		/// measure and KPI roots are left out and double-click does nothing.
		/// </summary>
		private DataAxisType axisType = DataAxisType.ColumnAxis;
		/// <summary>
		/// Filled in InitializeComponent, and every ImageIndex number in this class indexes into
		/// it.
		/// </summary>
		private ImageList imgMain;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Returns the first node in the flat list whose Name equals nodeName, or null. Name is
		/// only set by the Nodes.Add(key, text) overload, so only KPI folders and KPI nodes can
		/// match.
		/// </summary>
		private TreeNode GetNode(string nodeName, List<TreeNode> parents)
		{
            foreach (TreeNode node in parents)
            {
                if (node.Name == nodeName)
                {
                    return node;
                }
            }
            return null;
		}

		/// <summary>
		/// Clears and repopulates the tree between BeginUpdate and EndUpdate, in this order:
		/// measures root, KPI root, one root per dimension, then named sets. Named sets come last
		/// because GetNamedSetParents searches the dimension nodes already built and inserts its
		/// own root at position 1.
		/// </summary>
		internal void RebuildTree()
		{
			this.BeginUpdate();
			this.Nodes.Clear();
			if(this.OlapManager != null)
			{
				if(this.OlapManager.DataProvider != null)
				{
					CubeDataSchema ds = this.OlapManager.GetDataSchema();
					if(ds != null)
					{
						if(ds.Measures.Count > 0 && this.AxisType != DataAxisType.SlicerAxis)
						{
							// Tagged with the measure collection so UpdateHiddenItems can bold
							// this root through IsHiddenMeasure(null) whenever the measures
							// dimension sits on any axis.
							TreeNode parent = this.Nodes.Add(StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"));
							parent.Tag = ds.Measures;			
							parent.ImageIndex = 15;
							parent.SelectedImageIndex = parent.ImageIndex;
							

							foreach(Measure measure in ds.Measures)
							{
								if(measure.Visible)
								{
									TreeNode partialParent = parent;

									
									// Each backslash part of GroupName moves one level down
									// through CreateMeasureGroupingFolder, which may hand back the
									// same parent when no folder should be made. For example
									// "Sales\Net" nests "Net" under "Sales", and an empty
									// GroupName splits to one empty part, which leaves the measure
									// directly under the root.
									string[] parts = measure.GroupName.Split( new char[] { '\\' } );
									int counter = 0;
                                    TreeNode found = null;
									foreach(string s in parts)
									{
                                        found = this.CreateMeasureGroupingFolder(partialParent, s, counter++);
                                        if (found != partialParent)
                                        {
                                            partialParent = found;
                                        }
									}
									TreeNode child = partialParent.Nodes.Add(measure.ToString());
									child.Tag = measure;
									child.ImageIndex = 14;
									child.SelectedImageIndex = child.ImageIndex;
								}


								
							}

							parent.Expand();
						}

						if(ds.KPIs.Count > 0 && this.AxisType != DataAxisType.SlicerAxis && this.ShowKpis)
						{
							TreeNode parent = this.Nodes.Add(OlapManager.KpisName);
							parent.Tag = ds.KPIs;			
							parent.ImageIndex = 26;
							parent.SelectedImageIndex = parent.ImageIndex;
                            // Holds every KPI folder and KPI node created so far. A part is looked
                            // up by name across this whole list rather than only under the current
                            // parent, so the first node with that name is reused wherever it sits.
                            List<TreeNode> allParents = new List<TreeNode>();

							foreach(Kpi measure in ds.KPIs)
							{
								if(measure.Visible)
								{
									TreeNode partialParent = parent;

									
									string[] parts = measure.GetParentName().Split( new char[] { '\\' } );
									int counter = 0;
									foreach(string s in parts)
									{
                                        TreeNode found = this.GetNode(s, allParents);
                                        if (found == null)
                                        {
                                            found = this.CreateMeasureFolder(partialParent, s, counter++);
                                            allParents.Add(found);
                                        }
                                        if (found != partialParent)
                                        {
                                            partialParent = found;
                                        }
									}
									string nodeText = measure.ToString();
                                    // A KPI whose text equals any existing KPI folder or KPI name
                                    // is skipped, so duplicate names appear only once.
                                    if (this.GetNode(nodeText, allParents) == null)
                                    {
                                        TreeNode child = partialParent.Nodes.Add(nodeText, nodeText);
                                        child.Tag = measure;
                                        child.ImageIndex = 24;
                                        child.SelectedImageIndex = child.ImageIndex;
                                        allParents.Add(child);
                                    }
								}
							}
						}

						if(ds.Dimensions.Count > 0)
						{
							foreach(Dimension d in ds.Dimensions)
							{
								// Time dimensions and invisible dimensions get no node.
								if(d.DimensionType != DimensionType.TimeDimension && d.Visible)
								{
									TreeNode parent = this.Nodes.Add(d.ToString());
									parent.ImageIndex = 3;
									parent.SelectedImageIndex = parent.ImageIndex;
									parent.Tag = d;

									// Counts the hierarchies that will be shown: visible ones,
									// minus attribute hierarchies when the settings hide them.
									// AddDisplayFoldersToTree uses this count so that a dimension
									// with one shown hierarchy puts its levels straight under the
									// dimension node, while two or more get a node each.
									int visibleHierarchies = 0;

									foreach(Hierarchy h in d.Hierarchies)
									{
										if(h.Visible)
										{
											visibleHierarchies++;
											if (h.IsAttributeHierarchy && !OlapManager.CubeBrowserSettings.ShowAttributeHierarchies)
												visibleHierarchies--;
										}
									}
							
									foreach(Hierarchy h in d.Hierarchies)
									{										
										if(h.Visible)
										{
											if (!h.IsAttributeHierarchy || OlapManager.CubeBrowserSettings.ShowAttributeHierarchies)
											{
												// The node the levels go into: the dimension, a
												// display folder, or a hierarchy node.
												TreeNode partialParent = AddDisplayFoldersToTree(parent, d, h, visibleHierarchies);
												// Set once a level of type Any has been seen, after
												// which every later level's image index is one
												// lower.
												bool hitAllDims = false;
										
												foreach(Dundas.Olap.Data.Level l in h.Levels)
												{
													if(l.LevelType == LevelType.Any)
													{
														hitAllDims = true;
													}
													if(l.LevelType != LevelType.Any && l.Visible)
													{
														// -1 means append. For attribute hierarchies the
														// position counts the untagged folder nodes before
														// the first tagged node that is not an attribute
														// level. With children [folder, attribute level X,
														// hierarchy node] the result is 1, so the new level
														// goes right after the folder and ahead of X.
														int insertPos = -1;
														if (h.IsAttributeHierarchy)
														{
															insertPos = 0;
															foreach (TreeNode sibling in partialParent.Nodes)
															{
																if (sibling.Tag != null)
																{
																	if (!(sibling.Tag is Dundas.Olap.Data.Level) || ((Dundas.Olap.Data.Level)sibling.Tag).ParentHierarchy == null || !((Dundas.Olap.Data.Level)sibling.Tag).ParentHierarchy.IsAttributeHierarchy)
																		break;
																}
																else
																	insertPos++;
															}
														}

														TreeNode fieldNode = null;

														if (partialParent.Nodes.Count == 0 || insertPos == -1)
															fieldNode = partialParent.Nodes.Add(l.ToString());
														else
															fieldNode = partialParent.Nodes.Insert(insertPos, l.ToString());
														fieldNode.Tag = l;


														// The image depends on the level's depth, and is
														// capped at 12 and fixed at 2 for attribute
														// hierarchies. For example LevelDepth 2 after an Any
														// level gives 4 + 2 - 1 = 5, and LevelDepth 10 with
														// no Any level gives 14, which is capped to 12.
														int levelImageIndex = 4 + l.LevelDepth - (hitAllDims ? 1 : 0);
														if(levelImageIndex > 12)levelImageIndex = 12;
														if(h.IsAttributeHierarchy)levelImageIndex = 2;
														fieldNode.ImageIndex = levelImageIndex;
														fieldNode.SelectedImageIndex = fieldNode.ImageIndex;
													}
												}
											}
										}
									}
								}
							}
						}
					
						foreach(NamedSet set in ds.NamedSets)
						{
							if (set.Visible)
							{
								// A set can land under several parents, the named-set root and
								// each matching hierarchy, and a separate node is added under
								// each.
								ArrayList parents = GetNamedSetParents(ds, set);
								foreach (TreeNode parent in parents)
								{
									TreeNode parent2 = parent.Nodes.Add(set.ToString());
									parent2.Tag = set;
									parent2.ImageIndex = 18;
									parent2.SelectedImageIndex = parent2.ImageIndex;
								}
							}
						}
						if(this.Nodes.Count > 0)
						{
							this.Nodes[0].EnsureVisible();
						}
					}
				}
			}
			// Runs outside the null checks, so fonts are refreshed even when the tree stays empty.
			this.UpdateHiddenItems(this.Nodes, null);
			this.EndUpdate();
		}

        /// <summary>
        /// Finds or creates the node a hierarchy's levels go under. Only the first ';'-separated
        /// DisplayFolder entry is used, and its '\' parts are matched to children by trimmed text
        /// or created. attributeCount is then replaced by the number of hierarchies listing that
        /// folder. For example "A\B;C" walks A, then B, and counts the hierarchies whose folder
        /// list contains "A\B".
        /// </summary>
        private TreeNode AddDisplayFoldersToTree(TreeNode rootNode, Dimension dim, Hierarchy hier, int attributeCount)
		{
			TreeNode currentNode = rootNode;

			if(hier.DisplayFolder.Length > 0)
			{
				string[] folders = hier.DisplayFolder.Split(";".ToCharArray());
				if(folders.Length > 0)
				{
					if(folders[0].Length > 0)
					{
						string[] pathParts = folders[0].Split("\\".ToCharArray());
						currentNode = rootNode;
						foreach(string folder in pathParts)
						{
							bool found = false;
							foreach(TreeNode child in currentNode.Nodes)
							{
								if(folder.Trim() == child.Text)
								{
									currentNode = child;
									found = true;
									break;
								}
							}

							if(!found)
							{
								// A new folder goes after the untagged nodes that come before the
								// first tagged one, which keeps folders grouped at the top. For
								// [folder, folder, level] the position is 2.
								int insertPos = 0;
								foreach (TreeNode sibling in currentNode.Nodes)
								{
									if (sibling.Tag != null)
										break;
									else
										insertPos++;
								}

								if (currentNode.Nodes.Count == 0)
									currentNode = currentNode.Nodes.Add(folder.Trim());
								else
									currentNode = currentNode.Nodes.Insert(insertPos, folder.Trim());
								currentNode.ImageIndex = 22;
								currentNode.SelectedImageIndex = currentNode.ImageIndex;
							}
							attributeCount = GetHiddenCount(dim, folders[0].Trim());
						}
					}
				}
			}
			// A hierarchy node is only added when more than one hierarchy shares the container. A
			// hierarchy with a single level, or with an Any level plus one other, gets no node,
			// and its levels go straight into the container.
			if(attributeCount > 1)
			{
				if(hier.Levels.Count > 2 || (hier.Levels.Count == 2 && hier.Levels[0].LevelType != LevelType.Any))
				{//we're not hiding this hierarchy locally
					currentNode = currentNode.Nodes.Add(hier.ToString());
					currentNode.Tag = hier;
					currentNode.ImageIndex = 13;
					currentNode.SelectedImageIndex = currentNode.ImageIndex;
				}
				
				
			}
			return currentNode;
		}

		/// <summary>
		/// Returns the nodes a named set should be added under, chosen by the ShowNamedSets flags.
		/// The RootNode flag uses a shared root that is created once, found again later by its
		/// NamedSetCollection tag and placed second among the roots. The DimensionNode flag
		/// resolves each comma-separated unique name in set.Dimensions to a hierarchy and its tree
		/// node, optionally through a display folder.
		/// </summary>
		private ArrayList GetNamedSetParents(CubeDataSchema ds, NamedSet set)
		{
			ArrayList al = new ArrayList();

			if((OlapManager.CubeBrowserSettings.ShowNamedSets & ShowNamedSetsType.RootNode) == ShowNamedSetsType.RootNode)
			{
				TreeNode parent = null;
				foreach(TreeNode node in this.Nodes)
				{
					if(node.Tag is NamedSetCollection)
					{
						parent = node;
						break;
					}
				}
				if(parent == null)
				{
					parent = this.Nodes.Insert(1, StringDecoder.Decode("ᒷᓊᓖᓎᓍᒉᒼᓎᓝᓜ"));
					parent.Tag = ds.NamedSets;
					parent.ImageIndex = 19;
					parent.SelectedImageIndex = parent.ImageIndex;
				}
				al.Add(parent);
			}

			if((OlapManager.CubeBrowserSettings.ShowNamedSets & ShowNamedSetsType.DimensionNode) == ShowNamedSetsType.DimensionNode && set.Dimensions.Length > 0)
			{
                string[] names = set.Dimensions.Split(",".ToCharArray());
				foreach(string name in names)
				{
					Hierarchy hier = ds.FindHierarchyByUniqueName(name.Trim());
					if(hier != null)
					{
						// Nothing is added for a hierarchy that has no node in the tree, for
						// example a hidden one.
						TreeNode nodeDim = this.GetNode(this.Nodes, hier);
						if(nodeDim != null)
						{
							if(set.DisplayFolder.Length > 0)
							{
								TreeNode nodeFolder = null;

								// Only direct children of the hierarchy's node are searched, by
								// exact text. A missing folder is created untagged at index 0.
								foreach(TreeNode node in nodeDim.Nodes)
								{
									if(node.Text == set.DisplayFolder)
									{
										nodeFolder = node;
										break;
									}
								}
								if(nodeFolder == null)
								{
									nodeFolder = nodeDim.Nodes.Insert(0, set.DisplayFolder);
									nodeFolder.ImageIndex = 19;
									nodeFolder.SelectedImageIndex = nodeFolder.ImageIndex;
								}

                                // Folder parents go to the front of the result, and other parents
                                // go to the end.
                                if (al.Count == 0)
                                {
                                    al.Add(nodeFolder);
                                }
                                else
                                {
                                    al.Insert(0, nodeFolder);
                                }
							}
							else
							{
								al.Add(nodeDim);
							}
						}
					}
				}
			}

			return al;
		}

		/// <summary>
		/// Depth-first search for the node standing for a hierarchy. It returns a hierarchy-tagged
		/// node with the same UniqueName, or else the parent of a level node of that hierarchy,
		/// which covers hierarchies whose levels sit directly under a dimension or folder. It
		/// returns null when none matches.
		/// </summary>
		private TreeNode GetNode(TreeNodeCollection nodes, Hierarchy hier)
		{
			foreach(TreeNode n in nodes)
			{
				if(n.Tag is Hierarchy && ((Hierarchy)n.Tag).UniqueName == hier.UniqueName)
				{
					return n;
				}
				else if(n.Tag is Dundas.Olap.Data.Level && ((Dundas.Olap.Data.Level)n.Tag).ParentHierarchy != null && ((Dundas.Olap.Data.Level)n.Tag).ParentHierarchy.UniqueName == hier.UniqueName)
				{
					return n.Parent;
				}
				else
				{
					TreeNode check = GetNode(n.Nodes, hier);
					if(check != null)
					{
						return check;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Counts the shown hierarchies of the dimension whose ';'-separated DisplayFolder list
		/// contains folder, comparing trimmed text.
		/// </summary>
		private int GetHiddenCount(Dimension dim, string folder)
		{
            OlapManager.GetDataSchema();
			int num = 0;
			foreach(Hierarchy h in dim.Hierarchies)
			{
				if(h.Visible)
				{
					if (!h.IsAttributeHierarchy || OlapManager.CubeBrowserSettings.ShowAttributeHierarchies)
					{
						if(h.DisplayFolder.Length > 0)
						{
							string[] folderNames = h.DisplayFolder.Split(";".ToCharArray());
							foreach(string folder2 in folderNames)
							{
								if(folder2.Trim() == folder.Trim())
								{
									num++;
									break;
								}
							}
						}
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Returns the node that measures in group part text at the given depth go under. It
		/// returns root unchanged for empty text or the Never setting. In Auto mode the folder is
		/// also skipped when at most one visible measure has text at that depth of its GroupName.
		/// Otherwise it reuses the last untagged child with that text or appends a new one.
		/// </summary>
		private TreeNode CreateMeasureGroupingFolder(TreeNode root, string text, int depth)
		{
			TreeNode measureCat = root;
            if (text.Length > 0 && OlapManager.CubeBrowserSettings.ShowMeasuresInFolders != FolderUsageCondition.Never)
			{

                if (OlapManager.CubeBrowserSettings.ShowMeasuresInFolders == FolderUsageCondition.Auto)
                {
                    CubeDataSchema ds = OlapManager.GetDataSchema();
                    int count = 0;
                    foreach (Measure m in ds.Measures)
                    {
                        string[] measureParts = m.GroupName.Split(new char[] { '\\' });
                        if (measureParts.Length >= depth + 1 && measureParts.Length >= depth + 1 && m.Visible && measureParts[depth] == text)
                        {
                            count++;
                        }
                    }
                    if (count <= 1)//if only one, forget the grouping folder.
                    {
                        return root;
                    }
                }
				bool found = false;
				foreach(TreeNode child in root.Nodes)
				{
					if(child.Text == text && child.Tag == null)
					{
						measureCat = child;
						found = true;
					}
				}
				if(!found)
				{
					measureCat = root.Nodes.Add(text);
					measureCat.ImageIndex = 16;
					measureCat.SelectedImageIndex = 16;
				}

			}
			return measureCat;

		}

        /// <summary>
        /// KPI counterpart of CreateMeasureGroupingFolder with no Auto check. It creates folders
        /// with the text as their key so GetNode(string, List) can find them.
        /// </summary>
        private TreeNode CreateMeasureFolder(TreeNode root, string text, int depth)
        {
            TreeNode folder = root;
            if (text.Length > 0) 
            {
                bool found = false;
                foreach (TreeNode child in root.Nodes)
                {
                    if (child.Text == text && child.Tag == null)
                    {
                        folder = child;
                        found = true;
                    }
                }
                if (!found)
                {
                    folder = root.Nodes.Add(text, text);
                    folder.ImageIndex = 25;
                    folder.SelectedImageIndex = 25;
                }

            }
            return folder;

        }

		/// <summary>
		/// Recursively sets each node's font. A node counts as placed when its dimension, or its
		/// level in the nearest dimension (partialDim), its measure, the measures dimension for the
		/// root, or its named set appears in any axis descriptor. Children are handled before the
		/// parent's container check, so HasCheckedChild sees their new fonts.
		/// </summary>
		private void UpdateHiddenItems(TreeNodeCollection nodes, Dimension partialDim)
		{			
			foreach(TreeNode node in nodes)
			{
				Font drawFieldFont = drawFont;

				if(node.Tag != null)
				{
					if(node.Tag is Dimension)
					{
						partialDim = (Dimension)node.Tag;
						if(this.IsHiddenDimension(partialDim, null))
						{
							drawFieldFont = null;
						}
					}
					else if(node.Tag is Level)
					{
						if(this.IsHiddenDimension(partialDim, (Level)node.Tag))
						{
							drawFieldFont = null;
						}
					}
					else if(node.Tag is Measure)
					{
						if(this.IsHiddenMeasure((Measure)node.Tag))
						{
							drawFieldFont = null;
						}
					}
					else if(node.Tag is MeasureCollection)
					{
						if(this.IsHiddenMeasure(null))
						{
							drawFieldFont = null;
						}
					}
					else if(node.Tag is NamedSet)
					{
						if(this.IsHiddenNamedSet((NamedSet)node.Tag))
						{
							drawFieldFont = null;
						}
					}
				}

				//Allow double nested folders
				UpdateHiddenItems(node.Nodes, partialDim);

				// Non-root folders, hierarchy nodes, dimension roots and the named-set root turn
				// bold when any descendant is bold.
				if((node.Tag == null || node.Tag is Hierarchy) && node.Parent != null && this.HasCheckedChild(node))
				{
					drawFieldFont = null;
				}
				else if(node.Tag is NamedSetCollection || node.Tag is Dimension)
				{
					if(this.HasCheckedChild(node))
					{
						drawFieldFont = null;
					}
				}


				// A null drawFieldFont stands for placed and becomes the bold base font. Text is
				// cleared and restored so the node is laid out again with the new font, and its
				// area is repainted.
				if(node.NodeFont != drawFieldFont)
				{
					node.NodeFont = drawFieldFont ?? base.Font;
					string text = node.Text;
					node.Text = string.Empty;
					node.Text = text;
					this.Invalidate(node.Bounds);
				}
			}
		}

		/// <summary>
		/// True when any descendant, at any depth, has a NodeFont other than drawFont, compared by
		/// reference.
		/// </summary>
		private bool HasCheckedChild(TreeNode node)
		{
			foreach(TreeNode check in node.Nodes)
			{
				if(check.NodeFont != this.drawFont)
				{
					return true;
				}
				if(this.HasCheckedChild(check))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when any axis descriptor uses the dimension and, if a level is given, names that
		/// level by Name or UniqueName. A null level matches any use of the dimension. A missing
		/// manager or dimension gives false.
		/// </summary>
		private bool IsHiddenDimension(Dimension dimension, Level level)
		{
			if(this.OlapManager != null && dimension != null)
			{
                foreach (DataAxisType type in Enum.GetValues(typeof(DataAxisType)))
                {
                    AxisDescriptor desc = this.OlapManager.GetAxisDescriptor(type);
                    if (desc != null)
                    {
                        foreach (DimensionDescriptor dd in desc.Dimensions)
                        {
                            if (dd.DimensionName == dimension.Name)
                            {
                                if (level == null || level.Name == dd.LevelName || level.UniqueName == dd.LevelName)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
			}
			return false;
		}

		/// <summary>
		/// Looks for the descriptor whose name is the same decoded string used for the measures
		/// root. A null measure returns true as soon as that descriptor is on any axis, and
		/// otherwise a member name must equal the measure's Name.
		/// </summary>
		private bool IsHiddenMeasure(Measure measure)
		{
			if(this.OlapManager != null)
			{
                foreach (DataAxisType axisType in Enum.GetValues(typeof(DataAxisType)))
                {
                    AxisDescriptor desc = this.OlapManager.GetAxisDescriptor(axisType);
                    if (desc != null)
                    {
                        foreach (DimensionDescriptor dd in desc.Dimensions)
                        {
                            if (dd.DimensionName == StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"))
                            {
                                if (measure == null)
                                {
                                    return true;
                                }

                                foreach (DimensionMemberDescriptor dmd in dd.Members)
                                {
                                    if (dmd.MemberName == measure.Name)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
			}
			return false;
		}

		/// <summary>
		/// True when any axis descriptor refers to the set by name.
		/// </summary>
		private bool IsHiddenNamedSet(NamedSet set)
		{
			if(this.OlapManager != null)
			{
                foreach (DataAxisType type in Enum.GetValues(typeof(DataAxisType)))
                {
                    AxisDescriptor desc = this.OlapManager.GetAxisDescriptor(type);
                    if (desc != null)
                    {
                        foreach (DimensionDescriptor dd in desc.Dimensions)
                        {
                            if (dd.NamedSetName == set.Name)
                            {
                                return true;
                            }
                        }
                    }
                }
			}
			return false;
		}
		
		public CubeDimensionBrowser()
		{
			this.InitializeComponent();
			// Drop is enabled so that axis descriptors dragged onto the browser can be removed in
			// OnDragDrop.
			this.AllowDrop = true;
		}

        /// <summary>
        /// Read only by RebuildTree, so a change shows after the next rebuild.
        /// </summary>
        public bool ShowKpis
        {
            get { return this.showKpis; }
            set { this.showKpis = value; }
        }
        private bool showKpis = true;

		/// <summary>
		/// The getter returns the regular font, and the setter keeps value as drawFont and gives
		/// the base control a bold copy for placed nodes. For example setting a 9pt regular font
		/// leaves drawFont at 9pt regular and base.Font at 9pt bold.
		/// </summary>
		public override Font Font 
		{
			get
			{
				if (drawFont != null)
				{
					return drawFont;
				}
				return base.Font;
			}
			set
			{
				drawFont = value;
				base.Font = new Font(value,FontStyle.Bold);
			}
		}

		/// <summary>
		/// Changing it does not rebuild the tree, so the measure and KPI roots follow the new value
		/// only after the next RebuildTree.
		/// </summary>
		[
		Browsable(false),
		DefaultValue(DataAxisType.ColumnAxis)
		]
		public virtual DataAxisType AxisType
		{
			get { return axisType; }
			set { axisType = value; }
		}

		
		
		/// <summary>
		/// Moves the three event subscriptions from the old manager to the new one and enables the
		/// control only while a manager is set. Assigning the same instance does nothing. The tree
		/// itself is not rebuilt here; it waits for DataSchemaChanged.
		/// </summary>
		[
		DefaultValue(null),
		Description("Gets or sets Olap Manager object.")
		]
		public virtual OlapManager OlapManager
		{
			get
			{
				return this.olapManager;
			}
			set
			{
				if(this.olapManager != value)
				{
					if(this.olapManager != null)
					{
						this.olapManager.DataSchemaChanged -= new OlapManager.DataSchemaChangedEventHandler(OnDataSchemaChanged);
						this.olapManager.CurrentCubeChanged -= new OlapManager.CurrentCubeChangedEventHandler(OnCurrentCubeChanged);
						this.olapManager.DataAxisDimensionsChanged -= new OlapManager.DataAxisDimensionsChangedEventHandler(OnDataAxisDimensionsChanged);

					}

					this.olapManager = value;

					if(this.olapManager != null)
					{
						this.olapManager.DataSchemaChanged += new OlapManager.DataSchemaChangedEventHandler(OnDataSchemaChanged);
						this.olapManager.CurrentCubeChanged += new OlapManager.CurrentCubeChangedEventHandler(OnCurrentCubeChanged);
						this.olapManager.DataAxisDimensionsChanged += new OlapManager.DataAxisDimensionsChangedEventHandler(OnDataAxisDimensionsChanged);
						this.Enabled = true;
					}
					else
					{
						this.Enabled = false;
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);

			// The handlers are detached after base.Dispose so that the manager keeps no reference
			// to this control.
			this.AfterCollapse -= new TreeViewEventHandler(this.OnAfterCollapse);
			this.AfterExpand -= new TreeViewEventHandler(this.OnAfterExpand);

			if(this.olapManager != null)
			{
				this.olapManager.DataSchemaChanged -= new OlapManager.DataSchemaChangedEventHandler(OnDataSchemaChanged);
				this.olapManager.CurrentCubeChanged -= new OlapManager.CurrentCubeChangedEventHandler(OnCurrentCubeChanged);
				this.olapManager.DataAxisDimensionsChanged -= new OlapManager.DataAxisDimensionsChangedEventHandler(OnDataAxisDimensionsChanged);

			}

		}

		/// <summary>
		/// Acts only when the double-clicked node is the selected one, a manager exists and the
		/// axis is not the slicer. It builds a descriptor for the node's measure, level or named
		/// set, then either adds it to an axis, when the node has the regular font, or removes it.
		/// </summary>
		protected override void OnDoubleClick(System.EventArgs e)
		{
			Point mouse = Control.MousePosition;
			Point clientMouse = new Point(mouse.X, Control.MousePosition.Y);
            
			clientMouse = this.PointToClient(clientMouse);

			TreeNode node = this.GetNodeAt(clientMouse);

			if(node == this.SelectedNode && this.OlapManager != null && this.axisType != DataAxisType.SlicerAxis && this.SelectedNode != null)
			{
                if (SelectedNode.Tag is Measure
                    || SelectedNode.Tag is Level
                    || SelectedNode.Tag is NamedSet)
				{
                    bool measure = false;
                    DimensionDescriptor desc = new DimensionDescriptor();

                    if (SelectedNode.Tag is Measure)
                    {
                        measure = true;

                        desc.DimensionName = StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ");
						desc.Members.Add(((Measure) this.SelectedNode.Tag).Name, ((Measure) this.SelectedNode.Tag).UniqueName);
                    }
                    else if (SelectedNode.Tag is Level)
                    {
                        Level l = (Level)SelectedNode.Tag;
                        if (l.ParentHierarchy != null && l.ParentHierarchy.ParentDimension != null)
                        {
                            desc.DimensionName = l.ParentHierarchy.ParentDimension.Name;
                            // The level's UniqueName is preferred and its Name is the fallback,
                            // the same two forms IsHiddenDimension accepts.
                            if (l.UniqueName.Length > 0)
                            {
                                desc.LevelName = l.UniqueName;
                            }
                            else
                            {
                                desc.LevelName = l.Name;
                            }
                        }
                    }
                    else if (SelectedNode.Tag is NamedSet)
                    {
                        desc.NamedSetName = ((NamedSet)SelectedNode.Tag).Name;
                    }

                    DataAxisType workAxis = this.axisType;

                    // Measures go to the axis that already holds the measures dimension, searched
                    // over the first two axis values, and RowAxis is used if neither holds it. For
                    // a placed measure with more than one member, its member is removed from that
                    // descriptor and the method returns. A placed measure that is the last member
                    // is left in place.
                    if (measure)
                    {
                        workAxis = DataAxisType.RowAxis;

                        for (int i = 0; i < 2; i++)
                        {
                            AxisDescriptor axisDescriptor = this.OlapManager.GetAxisDescriptor((DataAxisType)i);
                            foreach (DimensionDescriptor descriptor in axisDescriptor.Dimensions)
                            {
                                if (descriptor.DimensionName == StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"))
                                {
                                    workAxis = (DataAxisType)i;
                                    if (SelectedNode.NodeFont == this.drawFont || descriptor.Members.Count <= 1) //not hidden or last member
                                    {
                                        break;
                                    }

                                    foreach (DimensionMemberDescriptor dmd in descriptor.Members)
                                    {
                                        if (dmd == desc.Members[0])
                                        {
                                            descriptor.Members.Remove(dmd);
                                            this.OlapManager.SetAxisDimensionDescriptor(workAxis, descriptor);
                                            return;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    //if the node is visible, add it.
                    if (SelectedNode.NodeFont == this.drawFont)
                    {
                        this.OlapManager.AddAxisDimensionDescriptor(workAxis, desc);
                    }
                    else if (!measure)//if it's hidden, and is not a measure, remove it.
                    {
                        this.OlapManager.RemoveAxisDimensionDescriptor(desc);
                    }
				}
			}
		}

		/// <summary>
		/// Picks up the regular font when the control is parented. If its font matches the parent's
		/// or is null, the parent's font becomes drawFont and a bold copy becomes the base font,
		/// the same pairing the Font setter makes.
		/// </summary>
		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged(e);
			this.drawFont = this.Font;
			if(this.Parent != null)
			{
				if(this.Font == this.Parent.Font || this.Font == null)
				{
					this.drawFont = this.Parent.Font;
					base.Font = new Font(this.Parent.Font,FontStyle.Bold);
				}
			}
		}


		/// <summary>
		/// A left-button drag selects the node and starts a copy drag carrying its Tag, which may
		/// be a schema item or a collection. Untagged folders start no drag.
		/// </summary>
		protected override void OnItemDrag(System.Windows.Forms.ItemDragEventArgs e)
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				TreeNode node = e.Item as TreeNode;
				node.TreeView.SelectedNode = node;
				if(node != null && node.Tag != null)
				{
					this.DoDragDrop(node.Tag, DragDropEffects.Copy);
				}
			}
			base.OnItemDrag(e);
		}



    
		/// <summary>
		/// Only DimensionDescriptor data is accepted, as Move. The measures descriptor is accepted
		/// only when the manager allows measures to be removed.
		/// </summary>
		protected override void OnDragEnter(System.Windows.Forms.DragEventArgs e)
		{

			e.Effect = DragDropEffects.None;
			if(this.OlapManager != null)
			{
				if(e.Data.GetDataPresent(typeof(DimensionDescriptor)))
				{
					DimensionDescriptor desc = (DimensionDescriptor)e.Data.GetData(typeof(DimensionDescriptor));
					if(desc.DimensionName != StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ") || this.olapManager.AllowRemoveMeasures)
					{
						e.Effect = DragDropEffects.Move;
					}
				}
			}
		}

		protected override void OnDragDrop(System.Windows.Forms.DragEventArgs e)
		{
			if(this.OlapManager != null)
			{
				if(e.Data.GetDataPresent(typeof(DimensionDescriptor)))
				{
					DimensionDescriptor desc = (DimensionDescriptor)e.Data.GetData(typeof(DimensionDescriptor));
					// Dropping a descriptor here takes it off its axis.
					this.OlapManager.RemoveAxisDimensionDescriptor(desc);
				}
			}
		}

		/// <summary>
		/// Swaps each expanded image back to its collapsed pair: 17 to 16, 20 to 19 and 23 to 22.
		/// </summary>
		private void OnAfterCollapse(object sender, TreeViewEventArgs e)
		{
			if(e.Node.ImageIndex == 17)
			{
				e.Node.ImageIndex = 16;
				e.Node.SelectedImageIndex = 16;
			}
			if(e.Node.ImageIndex == 20)
			{
				e.Node.ImageIndex = 19;
				e.Node.SelectedImageIndex = 19;
			}
			if(e.Node.ImageIndex == 23)
			{
				e.Node.ImageIndex = 22;
				e.Node.SelectedImageIndex = 22;
			}
		}

		/// <summary>
		/// Swaps each collapsed image for its expanded pair: 16 to 17, 19 to 20 and 22 to 23.
		/// </summary>
		private void OnAfterExpand(object sender, TreeViewEventArgs e)
		{
			if(e.Node.ImageIndex == 16)
			{
				e.Node.ImageIndex = 17;
			}
			if(e.Node.ImageIndex == 19)
			{
				e.Node.ImageIndex = 20;
			}
			if(e.Node.ImageIndex == 22)
			{
				e.Node.ImageIndex = 23;
				e.Node.SelectedImageIndex = 23;
			}
		}

		protected virtual void OnDataSchemaChanged(object sender, EventArgs e)
		{
			this.RebuildTree();
		}

		protected virtual void OnCurrentCubeChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Only fonts change here, so the tree's nodes and expand state are kept.
		/// </summary>
		protected virtual void OnDataAxisDimensionsChanged(object sender, DataAxisDimensionsChangedEventArgs e)
		{

			this.BeginUpdate();
			this.UpdateHiddenItems(this.Nodes, null);
			this.EndUpdate();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CubeDimensionBrowser));
			this.imgMain = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imgMain
			// 
            this.imgMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(StringDecoder.Decode("ᓒᓖᓊᓐᓎᒵᓒᓜᓝᒗᒲᓖᓊᓐᓎᒼᓝᓛᓎᓊᓖ"))));
            this.imgMain.TransparentColor = System.Drawing.Color.Red;
            this.imgMain.Images.SetKeyName(0, StringDecoder.Decode("ᒯᓘᓕᓍᓎᓛᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(1, StringDecoder.Decode("ᒯᓘᓕᓍᓎᓛᒖᒸᓙᓎᓗᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(2, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᒪᓝᓝᓛᓒᓋᓞᓝᓎᒛᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(3, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(4, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒚᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(5, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒛᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(6, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒜᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(7, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒝᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(8, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒞᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(9, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒟᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(10, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒠᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(11, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒡᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(12, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᓎᓗᓜᓒᓘᓗᒵᓎᓟᓎᓕᒢᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(13, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᒱᓒᓎᓛᓊᓛᓌᓑᓢᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(14, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒶᓎᓊᓜᓞᓛᓎᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(15, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒶᓎᓊᓜᓞᓛᓎᒬᓘᓕᓕᓎᓌᓝᓒᓘᓗᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(16, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒶᓎᓊᓜᓞᓛᓎᒯᓘᓕᓍᓎᓛᒬᓕᓘᓜᓎᓍᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(17, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒶᓎᓊᓜᓞᓛᓎᒯᓘᓕᓍᓎᓛᒸᓙᓎᓗᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(18, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒷᓊᓖᓎᓍᒼᓎᓝᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(19, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒷᓊᓖᓎᓍᒼᓎᓝᒯᓘᓕᓍᓎᓛᒬᓕᓘᓜᓎᓍᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(20, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒷᓊᓖᓎᓍᒼᓎᓝᒯᓘᓕᓍᓎᓛᒸᓙᓎᓗᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(21, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒷᓊᓖᓎᓍᒼᓎᓝᓜᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(22, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᒯᓘᓕᓍᓎᓛᒬᓕᓘᓜᓎᓍᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(23, StringDecoder.Decode("ᓝᓘᓘᓕᓋᓊᓛᒖᒭᓒᓖᒯᓘᓕᓍᓎᓛᒸᓙᓎᓗᒗᓋᓖᓙ"));
            this.imgMain.Images.SetKeyName(24, StringDecoder.Decode("ᒬᓞᓋᓎᒫᓛᓘᓠᓜᓎᓛᒖᒴᒹᒲᒗᓐᓒᓏ"));
            this.imgMain.Images.SetKeyName(25, StringDecoder.Decode("ᒬᓞᓋᓎᒫᓛᓘᓠᓜᓎᓛᒖᒴᒹᒲᒯᓘᓕᓍᓎᓛᒸᓙᓎᓗᒗᓐᓒᓏ"));
            this.imgMain.Images.SetKeyName(26, StringDecoder.Decode("ᒬᓞᓋᓎᒫᓛᓘᓠᓜᓎᓛᒖᒴᒹᒲᒻᓘᓘᓝᒗᓐᓒᓏ"));
			this.ImageIndex = 0;
			this.ImageList = this.imgMain;
			this.SelectedImageIndex = 0;
			// 
			// CubeDimensionBrowser
			// 
			this.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterCollapse);
			this.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterExpand);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
