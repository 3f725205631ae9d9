/*
 * Shows the members of one OLAP dimension (or the measures, or the KPIs) as a tree whose check
 * state is kept in each node's ImageIndex as a NodeCheckState value, and keeps the bound
 * DimensionDescriptor's member list in step with it. SetDimension stores the descriptor and target
 * axis, then LoadDimension builds the nodes: GetNodeCheckState reads each node's initial state
 * from the descriptor, and AddRecursive either loads child members at once or adds an "<Empty>"
 * placeholder that OnBeforeExpand later swaps for real children. Mouse clicks left of a node's
 * text go to CheckUncheckItem, which changes the node, its children and its ancestors, then calls
 * RebuildMemberSelection to write the checked nodes back into the descriptor. Whether several
 * members may be checked at once depends on IsMultipleAllowed, which is only restricted on the Z
 * axis. Typing selects the node whose text best matches the characters typed so far.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Olap;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using Dundas.Olap.WinUIControls;

    // *****************************************************************
    /// <summary>
    /// Tree view used to select dimension members.
    /// </summary>
    // *****************************************************************
    
    [ToolboxItem(false)]
    internal class MemberTreeView : TreeView
    {
        // Olap manager referemce
        private Dundas.Olap.Manager.OlapManager olapManager = null;
        // Modified dimension
        private DimensionDescriptor dimensionDescriptor = null;
        // Target data axis
        private DataAxisType targetDataAxis = DataAxisType.X;
        // First selected node:
        private System.Windows.Forms.TreeNode firstSelectedNode = null;

        // Members selection variables
        private string _typedString = string.Empty;
        /// <summary>
        /// Time of the previous key press; OnKeyPress compares it with the current time to decide
        /// whether _typedString should be reset before the new character is appended.
        /// </summary>
        private DateTime _lastKey= DateTime.Now;

		
		#region Public Properties


        // *****************************************************************
        /// <summary>
        /// Gets or sets the Olap Manager object.
        /// </summary>
        // *****************************************************************
        [Description("Gets or sets the Olap Manager object.")]
        [DefaultValue(null)]
        public virtual OlapManager OlapManager
        {
            // LoadDimension does nothing when no manager is set, so the manager must be assigned
            // before SetDimension is called.
            get 
            {
                return this.olapManager;
            }
            set
            {
                // Assigning a new manager only stores it; the tree is not reloaded until
                // SetDimension runs again.
                if( this.olapManager != value)
                {
                    this.olapManager = value;
                }
            }
        }

        // *****************************************************************
        /// <summary>
        /// Gets modified DimensionDescriptor object.
        /// </summary>
        // *****************************************************************
        [DefaultValue(null)]
		[Description("Gets modified DimensionDescriptor object.")]
        public virtual DimensionDescriptor DimensionDescriptor
        {
            get
            {
                // Read-only here; it is replaced only through SetDimension, and
                // RebuildMemberSelection changes its Members list in place.
                return dimensionDescriptor;
            }
        }        

        #endregion

        #region Private functions

        /// ---------------------------------------------------------------
        /// <summary>
        /// Gets number of checked items.
        /// </summary>
        /// <returns>Number of checked items.</returns>
        /// ---------------------------------------------------------------
        public int CountCheckedNodes()
        {            
            // Only the top-level nodes are counted; checked nodes deeper in the tree are not
            // included.
            return GetCheckedItemsCount(this.Nodes);
        }


        // *****************************************************************
        /// <summary>
        /// Gets number of checked items.
        /// </summary>
        /// <returns>Number of checked items.</returns>
        // *****************************************************************
        private int GetCheckedItemsCount(TreeNodeCollection nodes)
        {
            int count = 0;
            // Loops over the given collection only, with no recursion, so nodes in the Multiple
            // state and descendants of any node are not counted.
            foreach( TreeNode node in nodes )
            {            
                if( node.ImageIndex == (int)NodeCheckState.Checked )
                {
                    ++count;
                }
            }
            return count;
        }

        // *****************************************************************
        /// <summary>
        /// Determines whether TreeView supports multipla items per one axis.
        /// </summary>
        /// <returns>true if supports</returns>
        // *****************************************************************
        private bool IsMultipleAllowed()
        {
            // Only the Z (slicer) axis is restricted; every other axis always allows several
            // checked members.
            if( this.targetDataAxis == DataAxisType.Z)
            {
                // Multiple selection on Z needs a manager with a data provider that reports it as
                // allowed; a missing manager or provider means single selection.
                if (this.OlapManager != null && this.OlapManager.DataProvider != null && this.OlapManager.IsMultipleSlicerMemberSelectionAllowed())
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        // *****************************************************************
        /// <summary>
        /// Performs initial load
        /// </summary>
        /// <param name="dimension">Dimension</param>
        // *****************************************************************
        public void SetDimension(DimensionDescriptor dimension)
        {
            // Targeting the X axis means multiple selection is always allowed for this load.
            this.SetDimension(dimension, DataAxisType.X);
        }

        // *****************************************************************
        /// <summary>
        /// Performs initial load
        /// </summary>
        /// <param name="dimension">Dimension</param>
        /// <param name="dataAxis">Target data axis.</param>
        // *****************************************************************
        public void SetDimension(DimensionDescriptor dimension, DataAxisType dataAxis)
        {
            this.dimensionDescriptor = dimension;
            // The axis must be stored before loading, because IsMultipleAllowed and
            // CheckForMoreNodes read it while nodes are being created.
            this.targetDataAxis = dataAxis;

            LoadDimension();
        }
        

        // *****************************************************************
        /// <summary>
        /// Performs loading of members
        /// </summary>
        // *****************************************************************
        private void LoadDimension()
        {
            // Start the update
            this.BeginUpdate();

            // Clears members
            this.Nodes.Clear();
            // Reset so that a node from an earlier load cannot be selected after the tree is
            // rebuilt.
            this.firstSelectedNode = null; 

            // Make sure dimension descriptor is valid
            if( this.dimensionDescriptor != null && this.olapManager != null)
            {              
                // Get data schema
                CubeDataSchema schema = this.olapManager.GetDataSchema();

                // Check for measures
                if( this.dimensionDescriptor.DimensionName == CubeDataSchema.MeasureDimensionName)
                {
                    // Measures form a flat list: each becomes a top-level node with no children,
                    // tagged with its Measure object.
                    MeasureCollection measures = schema.Measures.GetFilteredAndSortedMeasureList(schema, this.dimensionDescriptor.MemberSortOrder);

                    foreach (Measure measure in measures)
                    {
                        System.Windows.Forms.TreeNode node = this.Nodes.Add(measure.Caption);
                        node.Tag = measure;
                        // The state is worked out from the descriptor's current members, so a
                        // reload reflects whatever selection was stored there before.
                        node.ImageIndex = (int)GetNodeCheckState(node);
                        // Using the same index for the selected image keeps the check glyph
                        // unchanged when the node gets the focus.
                        node.SelectedImageIndex = node.ImageIndex;
                    }
                    
                }
                else if(this.dimensionDescriptor.DimensionName == OlapManager.KpisName)
                {
                    // KPIs are listed in schema order with no filtering or sorting, one top-level
                    // node per KPI.
                    KpiCollection kpis = schema.KPIs;

                    foreach (Kpi kpi in kpis)
                    {
                        System.Windows.Forms.TreeNode node = this.Nodes.Add(kpi.Caption);
                        node.Tag = kpi;
                        node.ImageIndex = (int)GetNodeCheckState(node);
                        node.SelectedImageIndex = node.ImageIndex;
                    }
                }
                else
                {
                    // Get dimension
                    Dimension dimension = schema.Dimensions.FindByName(this.dimensionDescriptor.DimensionName);

                    // Make sure dimension is valid
                    if( dimension != null )
                    {
                        // Get
                        Level level = schema.FindLevelByUniqueName(this.dimensionDescriptor.LevelName);
                        // The descriptor's level name is tried first as a unique name and then as
                        // a plain name, so either form is accepted.
                        if( level == null)
                        {
                            level = schema.FindLevelByName(this.dimensionDescriptor.LevelName);
                        }

                        if( level != null)
                        {
                            Cursor previous = Cursor.Current;
                            // Reading members can reach the data provider, so a wait cursor is
                            // shown for the duration and the previous cursor is put back
                            // afterwards.
                            Cursor.Current = Cursors.WaitCursor;

                            MemberCollection members = null;

                            try
                            {
                                members = level.GetFilteredAndSortedMemberList(schema, this.dimensionDescriptor.MemberSortOrder);
                            }
                            catch( Exception ex )
                            {
                                // On failure the error is reported to the manager and the update
                                // is ended, leaving the tree empty instead of half filled.
                                this.olapManager.OnErrorDetected(ex);
                                this.EndUpdate();
                                return;
                            }

                            // Iterate through all members
                            foreach( Member member in members )
                            {
                                System.Windows.Forms.TreeNode node = this.Nodes.Add(member.Caption);
                                node.Tag = member;
                                node.ImageIndex = (int)GetNodeCheckState(node);
                                node.SelectedImageIndex = node.ImageIndex;
                                // Called after ImageIndex is set, so a checked member marks its
                                // ancestors as Multiple; at the top level it has no parent and
                                // changes nothing.
                                CheckForMoreNodes(node);

                                if( node.ImageIndex == (int)NodeCheckState.Checked )
                                {
                                    // Each checked node overwrites this field, so after loading it
                                    // holds the last checked node visited in depth-first order,
                                    // including nodes added by AddRecursive.
                                    this.firstSelectedNode = node;
                                }

                                // Determine whether there's more nodes
                                AddRecursive(node.Nodes, member);
                            }

                            Cursor.Current = previous;

                        }

                    }
                }
            }

            // Scrolling to and selecting the checked node only happens in single-selection mode,
            // where at most one node is meant to be checked.
            if( this.firstSelectedNode != null && this.IsMultipleAllowed() == false)
            {
                this.firstSelectedNode.EnsureVisible();
                this.SelectedNode = this.firstSelectedNode;
            }

            // Stop update
            this.EndUpdate();
        }
    
        // *****************************************************************
        /// <summary>
        /// Adds child members.
        /// </summary>
        /// <param name="nodes">Reference to parent node collection</param>
        /// <param name="member">Reference member</param>
        // *****************************************************************
        private void AddRecursive(System.Windows.Forms.TreeNodeCollection nodes, Member member)
        {
            // Members without children get no child nodes and no placeholder, so they show no
            // expand button.
            if( member.HasChildMembers == true && this.olapManager != null )
            {
                // When the member's children are already available they are added at once,
                // recursing until no deeper children exist.
                if( member.MembersOnDemandLoaded == true )
                {
                    Cursor previous = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;

                    CubeDataSchema schema = this.olapManager.GetDataSchema();
                    MemberCollection childMembers = null;

                    try
                    {
                        // The descriptor's sort order is applied at every depth, so siblings are
                        // ordered the same way as the top level.
                        childMembers = member.GetFilteredAndSortedChildMemberList(schema, this.dimensionDescriptor.MemberSortOrder);
                    }
                    catch( Exception ex )
                    {
                        this.olapManager.OnErrorDetected(ex);
                        // On error the children loaded so far are kept and the rest of this branch
                        // is skipped.
                        return;
                    }

                    foreach (Member childMember in childMembers)
                    {
                        System.Windows.Forms.TreeNode node = nodes.Add(childMember.Caption);
                        node.Tag = childMember;
                        // Each child gets its own state from the descriptor, so a stored deep
                        // selection shows checked even when its parent is not.
                        node.ImageIndex = (int)GetNodeCheckState(node);
                        node.SelectedImageIndex = node.ImageIndex;
                        CheckForMoreNodes(node);

                        if( node.ImageIndex == (int)NodeCheckState.Checked )
                        {
                            // Child nodes take part in the same last-checked-wins tracking as
                            // top-level nodes.
                            this.firstSelectedNode = node;
                        }

                        // Recursion follows the member hierarchy depth-first, building the whole
                        // subtree before the next sibling.
                        AddRecursive(node.Nodes, childMember);
                    }

                    Cursor.Current = previous;
                }
                else
                {
                    // if not loaded we need to add dummy to expand member display
                    nodes.Add("<Empty>");
                }
            }
        }

        // *****************************************************************
        /// <summary>
        /// Checks for more members in the node.
        /// </summary>
        /// <param name="node">Reference to node</param>
        // *****************************************************************
        private void CheckForMoreNodes(System.Windows.Forms.TreeNode node)
        {

            // Check to see if multiple items per target axis are supported
			if( ((this.targetDataAxis == DataAxisType.Z) && (this.IsMultipleAllowed() == false ) ) )
			{
				// In single-selection Z mode ancestors are never marked Multiple, so only the one
				// chosen node shows a state.
				return;
			}

            // Depending on state initialize appropriately.
            NodeCheckState state = (NodeCheckState)node.ImageIndex;

            // Only a Checked node changes anything; Unchecked and Multiple nodes leave their
            // ancestors alone.
            switch( state)
            {
                // Checked
                case NodeCheckState.Checked:
                {
                    // All parents are marked as multiple
                    for(System.Windows.Forms.TreeNode parent = node; parent.Parent != null; parent = parent.Parent)
                    {
                        // Walks from the node up to the root; a checked leaf three levels deep
                        // sets its parent, grandparent and top-level ancestor to Multiple.
                        parent.Parent.ImageIndex = (int)NodeCheckState.Multiple;
                        parent.Parent.SelectedImageIndex = parent.Parent.ImageIndex;
                    }
                    break;
                }            
            }
        }

        // *****************************************************************
        /// <summary>
        /// Checks/unchecks node.
        /// </summary>
        /// <param name="node">Node.</param>
        // *****************************************************************
        private void CheckUncheckItem(System.Windows.Forms.TreeNode node)
        {                      
            // Depending on state initialize appropriately.
            if( node.ImageIndex == (int)NodeCheckState.Unchecked)
            {
                // Mark node checked
                node.ImageIndex = (int)NodeCheckState.Checked;
                // The selected image must follow every ImageIndex change, or the glyph would
                // differ while the node has the focus.
                node.SelectedImageIndex = node.ImageIndex;

                // Check to see if multiple items per target axis are supported
                if( this.IsMultipleAllowed() == false )
                {
                    // If only one member can be selected unselect all previous
                    foreach( System.Windows.Forms.TreeNode dataNode in this.Nodes)
                    {
                        // In single-selection mode every top-level node and all its descendants
                        // are cleared first, which also clears the node just checked.
                        dataNode.ImageIndex = (int)NodeCheckState.Unchecked;
                        dataNode.SelectedImageIndex = dataNode.ImageIndex;
								
                        // Unselect all children
                        CheckUncheckChildNodes(dataNode, NodeCheckState.Unchecked, true);
							
                    }
                    // The clicked node is re-checked after the global clear, so it ends as the
                    // only checked node.
                    node.ImageIndex = (int)NodeCheckState.Checked;
                    node.SelectedImageIndex = node.ImageIndex;
                }
                else
                {
                    // Check/uncheck child nodes
                    CheckUncheckChildNodes(node, NodeCheckState.Unchecked, true);

                    // Check parents
                    CheckUncheckParentNodes(node);
                }
            }
            else if( node.ImageIndex == (int)NodeCheckState.Checked)
            {
                // Check to see if multiple items per target axis are supported
                if( node.Nodes.Count > 0 && this.IsMultipleAllowed() == true )
                {
                    // With children and multi mode, a second click turns a checked node into
                    // Multiple and checks only its direct children; grandchildren keep their
                    // state.
                    node.ImageIndex = (int)NodeCheckState.Multiple;
                    CheckUncheckChildNodes(node, NodeCheckState.Checked, false);
                }
                else
                {
                    // A leaf, or any node in single-selection mode, simply goes from Checked to
                    // Unchecked.
                    node.ImageIndex = (int)NodeCheckState.Unchecked;
                }

                node.SelectedImageIndex = node.ImageIndex;

                // Check parents
                CheckUncheckParentNodes(node);
            }
            else if(  node.ImageIndex == (int)NodeCheckState.Multiple)
            {
                // Mark node unchecked
                node.ImageIndex = (int)NodeCheckState.Unchecked;
                // A Multiple node goes to Unchecked together with all of its descendants, so each
                // node cycles Unchecked, Checked, Multiple (when it has children), Unchecked.
                node.SelectedImageIndex = node.ImageIndex;

                // Check/uncheck child nodes
                CheckUncheckChildNodes(node, NodeCheckState.Unchecked, true);

                // Check parents
                CheckUncheckParentNodes(node);
            }

            // Update descriptor members
            RebuildMemberSelection();
            this.Invalidate(node.Bounds);
        }

        // *****************************************************************
        /// <summary>
        /// Unselect all items.
        /// </summary>
        // *****************************************************************
        internal void UncheckAll()
        {
            // Unselect all nodes
            foreach( System.Windows.Forms.TreeNode node in this.Nodes)
            {
                node.ImageIndex = (int)NodeCheckState.Unchecked;
                // Top-level nodes and their descendants are cleared together, so no Multiple
                // marker is left behind.
                node.SelectedImageIndex = node.ImageIndex;

                // Unselect all children
                CheckUncheckChildNodes(node, NodeCheckState.Unchecked, true);
            }

            // With everything unchecked, RebuildMemberSelection falls back to a default member for
            // measures, KPIs or the Z axis.
            RebuildMemberSelection();
            this.Invalidate();
        }

        // *****************************************************************
        /// <summary>
        /// Selects all
        /// </summary>
        // *****************************************************************
        internal void CheckAll()
        {
            // In single-selection mode checking all is not possible, so the call does nothing.
            if (this.IsMultipleAllowed())
            {
                TreeNodeCollection nodes = this.Nodes;
                // With a child node selected, only that node's siblings are checked; otherwise the
                // top-level nodes are.
                if (SelectedNode != null && SelectedNode.Parent != null)
                {
                    nodes = SelectedNode.Parent.Nodes;
                }

                // Select all nodes
                foreach( System.Windows.Forms.TreeNode node in nodes)
                {
                    // Only the chosen level is checked; descendants keep their previous states.
                    node.ImageIndex = (int)NodeCheckState.Checked;
                    node.SelectedImageIndex = node.ImageIndex;
                }

                if( nodes.Count > 0)
                {
                    // Check/uncheck parent nodes
                    CheckUncheckParentNodes(nodes[0]);
                }

                RebuildMemberSelection();
                this.Invalidate();                
            }
        }

        // *****************************************************************
        /// <summary>
        /// Updates the state of the parent nodes.
        /// </summary>
        // *****************************************************************
        private void CheckUncheckParentNodes(System.Windows.Forms.TreeNode node)
        {
            // Stops at top-level nodes, which have no parent to update.
            if( node != null && node.Parent != null)
            {
                // Check/uncheck node?
                if( IsAnyChildNodeChecked(node.Parent) == true )
                {
                    // A parent is never set to Checked here: any checked or Multiple descendant
                    // makes it Multiple, otherwise it becomes Unchecked.
                    node.Parent.ImageIndex = (int)NodeCheckState.Multiple;
                }
                else
                {
                    node.Parent.ImageIndex = (int)NodeCheckState.Unchecked;
                }

                node.Parent.SelectedImageIndex = node.Parent.ImageIndex;
                this.Invalidate(node.Bounds);

                // Work all through all parents
                CheckUncheckParentNodes(node.Parent);
            }
        }

        // *****************************************************************
        /// <summary>
        /// Determines whether any child node is checked.
        /// </summary>
        // *****************************************************************
        private bool IsAnyChildNodeChecked(System.Windows.Forms.TreeNode node)
        {
            // Searches depth-first and returns at the first descendant whose state is anything
            // other than Unchecked, which includes Multiple.
            foreach( System.Windows.Forms.TreeNode childNode in node.Nodes)
            {
                if( childNode.ImageIndex != (int)NodeCheckState.Unchecked )
                {
                    return true;
                }

                // Grandchildren are searched too, so an unchecked child with a checked descendant
                // still counts.
                if( this.IsAnyChildNodeChecked(childNode) == true)
                {
                    return true;
                }
            }

            // A node with no children, or only unchecked descendants, gives false.
            return false;
        }

        // *****************************************************************
        /// <summary>
        /// Checks/unchecks child nodes.
        /// </summary>
        /// <param name="node">Node.</param>
        // *****************************************************************
        private void CheckUncheckChildNodes(System.Windows.Forms.TreeNode node, NodeCheckState state, bool bRecursive)
        {
            // All children must be checked
            foreach( System.Windows.Forms.TreeNode childNode in node.Nodes )
            {                                                     
                // Apply the state
                childNode.ImageIndex = (int)state;
                // The same state is applied to each child, whatever its earlier state was.
                childNode.SelectedImageIndex = childNode.ImageIndex;
                                                                          
                // Check all children as well
                if( bRecursive == true)
                {
                    // With bRecursive false only the direct children change; CheckUncheckItem uses
                    // that when turning a node into Multiple.
                    CheckUncheckChildNodes( childNode, state, bRecursive); 
                }
            }
        }

        // *****************************************************************
        /// <summary>
        /// Gets correct NodeCheckState based on the node tag members
        /// </summary>
        /// <returns>Reference node</returns>
        // *****************************************************************
        private NodeCheckState GetNodeCheckState(System.Windows.Forms.TreeNode node)
        {
            // Nodes whose tag is not a Measure, Kpi or Member, or a missing descriptor, give
            // Unchecked.
            NodeCheckState ret = NodeCheckState.Unchecked;
            if( dimensionDescriptor != null && node.Tag is Measure)
            {
                Measure measure = (Measure)node.Tag;
                
                // Iterate through all members
                foreach( DimensionMemberDescriptor member in dimensionDescriptor.Members )
                {                    
                    // Matching uses unique names when both sides have one, and falls back to plain
                    // names when either unique name is empty.
                    if( member.MemberUniqueName.Length > 0 && measure.UniqueName.Length > 0 )
                    {
                        if( member.MemberUniqueName == measure.UniqueName )
                        {
                            // The loop does not stop at a match, but later members cannot reset
                            // the result, so any single match is enough.
                            ret = NodeCheckState.Checked;
                        }
                    }
                    else if( member.MemberName == measure.Name )
                    {
                        ret = NodeCheckState.Checked;
                    }
                }
                    
            }
            else if (dimensionDescriptor != null && node.Tag is Kpi)
            {
                Kpi kpi = (Kpi)node.Tag;

                // The KPI's methods are copied into a list once, so the inner loop below does not
                // enumerate kpi.Methods again for every descriptor member.
                List<KpiExpression> kpiExpressions = new List<KpiExpression>();

                foreach (KpiExpression kpiExpression in kpi.Methods)
                {
                    kpiExpressions.Add(kpiExpression);
                }

                ret = NodeCheckState.Unchecked;

                int count = 0;
                // Iterate through all members
                foreach (DimensionMemberDescriptor member in dimensionDescriptor.Members)
                {
                    foreach (KpiExpression kpiExpression in kpiExpressions)
                    {
                        // A descriptor member matches a KPI when its unique name equals the text
                        // form of one of the KPI's methods.
                        if (kpiExpression.ToString() == member.MemberUniqueName)
                        {
                            count++;
                            // One matching method is enough to make the KPI show as Multiple.
                            ret = NodeCheckState.Multiple;
                            break;
                        }
                    }

                    // The KPI becomes Checked once matches equal its method count; with 4 methods
                    // and 2 matching members it stays Multiple, and with all 4 matching it becomes
                    // Checked.
                    if (kpi.Methods.Count == count)
                    {
                        ret = NodeCheckState.Checked;
                    }
                }

                // Returns here, so KPI nodes skip the CheckForMoreNodes call below.
                return ret;
            }
            else if( dimensionDescriptor != null && node.Tag is Member)
            {
                Member member = (Member)node.Tag;
                
                // Iterate through all members
                foreach( DimensionMemberDescriptor dimMember in dimensionDescriptor.Members )
                {                    
                    // Members follow the same unique-name-first matching rule as measures.
                    if( dimMember.MemberUniqueName.Length > 0 && member.UniqueName.Length > 0 )
                    {
                        if( dimMember.MemberUniqueName == member.UniqueName )
                        {
                            ret = NodeCheckState.Checked;
                        }
                    }
                    else if( dimMember.MemberName == member.Name )
                    {
                        ret = NodeCheckState.Checked;
                    }
                }
                
                // First level nodes are checked when no members are selected
                if( node.Parent == null && dimensionDescriptor.Members.Count == 0 )
                {
                    ret = NodeCheckState.Checked;
                }
            }

            // Check for more nodes
            CheckForMoreNodes(node);
            return ret;
        }

        // *****************************************************************
        /// <summary>
        /// Stores selection into the DimensionDescriptor.
        /// </summary>
        // *****************************************************************
        internal void RebuildMemberSelection()
        {
            // The descriptor must already be set through SetDimension; it is cleared and rebuilt
            // from the tree each time.
            Dundas.Olap.Data.DimensionDescriptor descriptor = this.dimensionDescriptor;

            descriptor.Members.Clear();

            // Add members
            if( ( this.targetDataAxis == DataAxisType.Z && this.IsMultipleAllowed() == false ) || 
                this.dimensionDescriptor.DimensionName == CubeDataSchema.MeasureDimensionName || this.dimensionDescriptor.DimensionName == OlapManager.KpisName || this.CheckForMemberSortOrder() == true
                )
            {
                // AddToDescriptor walks the whole tree, so checked members at any depth are
                // stored.
                AddToDescriptor(descriptor, this.Nodes);
            }

            // Check if member dimension is not set select first member if possible
            if( this.olapManager != null && descriptor.Members.Count == 0 && this.Nodes.Count > 0 )
            {
                if( descriptor.DimensionName == CubeDataSchema.MeasureDimensionName )
                {
                    if( this.Nodes[0].Tag is Measure )
                    {
                        Measure measure = (Measure)this.Nodes[0].Tag;
                        // For measures the fallback is the first measure in the tree.
                        descriptor.Members.Add(measure.Name, measure.UniqueName);
                    }
                }
                else if (descriptor.DimensionName == OlapManager.KpisName)
                {
                    Kpi kpi = this.Nodes[0].Tag as Kpi;

                    // For KPIs the fallback adds every method of the first KPI, which
                    // GetNodeCheckState then reads back as that KPI being fully Checked.
                    foreach (KpiExpression kpiExpression in kpi.Methods)
                    {
                        descriptor.Members.Add(kpiExpression.Name, kpiExpression.ToString());
                    }
                }
            }

            // Select one member always
            if( this.olapManager != null && this.targetDataAxis == DataAxisType.Z && descriptor.Members.Count == 0 && this.Nodes.Count > 0)
            {
                if (this.Nodes[0].Tag is Member)
                {
                    Member member = (Member)this.Nodes[0].Tag;
                    descriptor.Members.Add(member.Name, member.UniqueName);
                }
            }                   
        }

        // *****************************************************************
        /// <summary>
        /// Determines whether member selction box has enabled member sort order.
        /// </summary>
        /// <returns>true if sort order is enabled.</returns>
        // *****************************************************************
        private bool CheckForMemberSortOrder()
        {
            // Member sort order is set
            if( this.dimensionDescriptor.MemberSortOrder != Dundas.Olap.Data.MemberSortOrder.SchemaOrder )
            {
                // Any sort order other than schema order forces an explicit member list, even when
                // every top-level node is checked.
                return true;
            }

            // If any top level node is not checked return true
            foreach( TreeNode node in this.Nodes )
            {
                // One unchecked or Multiple top-level node means the selection is not the whole
                // top level and must be stored member by member.
                if( node.ImageIndex != (int)NodeCheckState.Checked )
                {
                    return true;
                }
            }
            // False only for schema order with every top-level node checked, the case stored as an
            // empty member list.
            return false;
        }

        // *****************************************************************
        /// <summary>
        /// Adds selected members to descriptor.
        /// </summary>
        /// <param name="descriptor">Reference to descriptor</param>
        /// <param name="nodes">Reference to nodes</param>
        // *****************************************************************
        private void AddToDescriptor(DimensionDescriptor descriptor, System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach( System.Windows.Forms.TreeNode node in nodes )
            {                
                // Only fully Checked nodes are written; Multiple nodes add nothing themselves, but
                // their checked descendants are found by the recursion below.
                if( node.ImageIndex == (int)NodeCheckState.Checked && node.Tag is Member)
                {
                    Member member = (Member)node.Tag;
                    // Each member is stored under its name and unique name, the same pair
                    // GetNodeCheckState matches against.
                    descriptor.Members.Add(member.Name, member.UniqueName);
                }
                else if (node.ImageIndex == (int)NodeCheckState.Checked && node.Tag is Measure)
                {
                    Measure measure = (Measure)node.Tag;
                    descriptor.Members.Add(measure.Name, measure.UniqueName);
                }
                else if (node.ImageIndex == (int)NodeCheckState.Checked && node.Tag is Kpi)
                {
                    Kpi kpi = (Kpi)node.Tag;

                    // A checked KPI is stored as one entry per method, keyed by each method's text
                    // form.
                    foreach (KpiExpression kpiExpression in kpi.Methods)
                    {
                        descriptor.Members.Add(kpiExpression.Name, kpiExpression.ToString());
                    }
                }

                // Recurses into every node's children, whatever its state, so the order of entries
                // follows a depth-first walk of the tree.
                AddToDescriptor(descriptor, node.Nodes);
            }
        }

        // *****************************************************************
        /// <summary>
        /// Performs recursive search.
        /// </summary>
        /// <param name="nodeCollection">Reference to parent nodes</param>
        /// <param name="typedString">Typed string.</param>
        /// <param name="node">Reference node</param>
        /// <param name="length">Lenght.</param>
        // *****************************************************************
        private void LookForMatch(TreeNodeCollection nodeCollection, string typedString, ref System.Windows.Forms.TreeNode node, ref int length )
        {
            // iterate through all nodes
            foreach( TreeNode childNode in nodeCollection )
            {
                // Try out matching
                int matchingCount = 0;
                // Counts matching leading characters, stopping at the first difference; the
                // comparison is case-sensitive.
                for( int i = 0; i < typedString.Length && i < childNode.Text.Length; ++i )
                {
                    // If necessary comparsion len
                    if( childNode.Text[i] == typedString[i] )
                    {
                        ++matchingCount;
                    }
                    else
                    {
                        // If there's no match break comparsion
                        break;
                    }
                }

                // Check for max length
                if( matchingCount > length )
                {
                    // Only a strictly longer match replaces the best one, so on a tie the earlier
                    // node wins: with "Ca" typed, "Canada" listed before "Cat" keeps the
                    // selection.
                    length = matchingCount;
                    node = childNode;
                }

                // Check child items
                if( childNode.IsExpanded == true && childNode.Nodes.Count > 0)
                {
                    // Only children of expanded nodes are searched, so text typed never jumps into
                    // collapsed branches.
                    LookForMatch(childNode.Nodes, typedString, ref node, ref length);
                }
            }
        }

        #endregion

        #region Control overrides

        // *****************************************************************
        /// <summary>
        /// Process a BeforeExpand event.
        /// </summary>
        /// <param name="e"></param>
        // *****************************************************************
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // Call on demand
            if( e.Node.Tag is Member && olapManager != null)
            {
                // Only member nodes load children on demand; measure and KPI nodes have none.
                Member member = (Member)e.Node.Tag;

                Cursor previous = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                CubeDataSchema schema = null;
                MemberCollection childMembers = null;
                
                try
                {
                    schema = olapManager.GetDataSchema();
                    // The child list is fetched on every expand, even when the node already holds
                    // real children and the list goes unused.
                    childMembers = member.GetFilteredAndSortedChildMemberList(schema, this.dimensionDescriptor.MemberSortOrder);
                }
                catch (Exception ex)
                {
                    this.olapManager.OnErrorDetected(ex);
                    return;
                }

                // Children are built only when the single "<Empty>" placeholder from AddRecursive
                // is still there, so later expands keep the existing nodes and their check states.
                if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text == "<Empty>")
                {
                    e.Node.Nodes.Clear();

                    foreach (Member childMember in childMembers)
                    {
                        // Display only visible members
                        if (childMember.Visible == true)
                        {
                            System.Windows.Forms.TreeNode node = e.Node.Nodes.Add(childMember.Caption);
                            node.Tag = childMember;
                            node.ImageIndex = (int)GetNodeCheckState(node);
                            node.SelectedImageIndex = node.ImageIndex;
                            // Called after ImageIndex is assigned, so a checked child marks the
                            // expanded node and its ancestors as Multiple.
                            CheckForMoreNodes(node);
                            // Adds the next level's children or placeholders, so each level gets
                            // an expand button where needed.
                            AddRecursive(node.Nodes, childMember);
                        }
                    }
                }

                Cursor.Current = previous;
            }
            // The base handler runs after the children are built, so the expanding node already
            // shows its real children.
            base.OnBeforeExpand (e);
        }


        // *****************************************************************
        /// <summary>
        /// Performs MouseDown event.
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        // *****************************************************************
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Check for singleclick
            TreeNode node = this.GetNodeAt(e.X, e.Y);

            if( node != null)
            {
                // The check glyph is drawn in the image area just left of the node's text bounds.
                Rectangle nodeRectangle = node.Bounds;

                // If mouse was clicked on check style towards left of the node.
                if( e.X < nodeRectangle.X )
                {
                    // Check if was clicked on check style bounds.
                    if( e.X >= nodeRectangle.X - this.ImageList.ImageSize.Width )
                    {
                        CheckUncheckItem(node);
                    }
                }
            }
    
            // The base handler still runs, so normal selection and expand handling are kept after
            // a toggle.
            base.OnMouseDown(e);
        }

        // *****************************************************************
        /// <summary>
        /// Performs KeyPress event.
        /// </summary>
        /// <param name="e">KeyPressEventArgs</param>
        // *****************************************************************
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress (e);
    		
            TimeSpan timeSpan = DateTime.Now - this._lastKey;

            // A pause of more than two seconds starts a new search; typing "B" then "r" quickly
            // searches "Br", while a later "C" after a pause searches "C".
            if (timeSpan.TotalSeconds > 2)
            {
                _typedString = string.Empty;
            }

            _lastKey = DateTime.Now;
            _typedString += e.KeyChar;
            
            int bestMatch = 0;
            System.Windows.Forms.TreeNode bestMatchNode = null;

            // Starts from the top-level nodes with a best length of zero, so a node is chosen only
            // if at least its first character matches.
            LookForMatch(this.Nodes, _typedString, ref bestMatchNode, ref bestMatch);

            // When nothing matches, the current selection is left unchanged.
            if (bestMatch > 0 && bestMatchNode != null)
            {
                this.SelectedNode = bestMatchNode;
            }
        }

        #endregion
    }
