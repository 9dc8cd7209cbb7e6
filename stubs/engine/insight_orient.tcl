# insight_orient.tcl -- part of the stand-in for the product's native engine
# (insight.dll, model preparation). Sourced by insight.tcl, after insight_stl.tcl.
# What OrientPanel needs beyond the procs of insight.tcl: turning the open
# STL's facets (orientByFacet, orientSTL), the layer that `setGlobal currentLayerZ`
# lands on, the section line and the section that processSTL slices.
#
# There is no renderer, so no mouse picks a facet: the facet a click would select
# is ::selectedFacet (an index into the STL's facets) when set, else the largest one.

set ::selectedFacet -1
set ::orientUndo {}
set ::sectionLineX 0

proc orientVecSub {a b} {
    lassign $a ax ay az
    lassign $b bx by bz
    return [list [expr {$ax - $bx}] [expr {$ay - $by}] [expr {$az - $bz}]]
}

proc orientVecCross {a b} {
    lassign $a ax ay az
    lassign $b bx by bz
    return [list [expr {$ay*$bz - $az*$by}] [expr {$az*$bx - $ax*$bz}] [expr {$ax*$by - $ay*$bx}]]
}

proc orientVecDot {a b} {
    lassign $a ax ay az
    lassign $b bx by bz
    return [expr {$ax*$bx + $ay*$by + $az*$bz}]
}

proc orientVecLength {a} {
    return [expr {sqrt([orientVecDot $a $a])}]
}

# the (unnormalized) normal of facet {v1 v2 v3}: twice its area long
proc orientFacetNormal {facet} {
    lassign $facet v1 v2 v3
    return [orientVecCross [orientVecSub $v2 $v1] [orientVecSub $v3 $v1]]
}

# the facet a click would have selected
proc orientSelectedFacet {} {
    set n [llength $::stlFacetList]
    if {$::selectedFacet >= 0 && $::selectedFacet < $n} {
        return [lindex $::stlFacetList $::selectedFacet]
    }
    set best {}
    set bestArea -1
    foreach facet $::stlFacetList {
        set area [orientVecLength [orientFacetNormal $facet]]
        if {$area > $bestArea} {
            set best $facet
            set bestArea $area
        }
    }
    return $best
}

# the rows of the rotation that turns unit vector n onto unit vector d (Rodrigues)
proc orientRotation {n d} {
    set v [orientVecCross $n $d]
    set c [orientVecDot $n $d]
    if {[orientVecLength $v] < 1e-9} {
        if {$c > 0} {
            return {{1 0 0} {0 1 0} {0 0 1}}
        }
        # half a turn about an axis across n
        set a [orientVecCross $n {1 0 0}]
        if {[orientVecLength $a] < 1e-6} {
            set a [orientVecCross $n {0 1 0}]
        }
        set l [orientVecLength $a]
        set a [list [expr {[lindex $a 0] / $l}] [expr {[lindex $a 1] / $l}] [expr {[lindex $a 2] / $l}]]
        set rows {}
        foreach i {0 1 2} {
            set row {}
            foreach j {0 1 2} {
                lappend row [expr {2 * [lindex $a $i] * [lindex $a $j] - ($i == $j)}]
            }
            lappend rows $row
        }
        return $rows
    }
    lassign $v x y z
    set k [expr {1.0 / (1.0 + $c)}]
    return [list \
        [list [expr {1 - $k*($y*$y + $z*$z)}] [expr {-$z + $k*$x*$y}] [expr {$y + $k*$x*$z}]] \
        [list [expr {$z + $k*$x*$y}] [expr {1 - $k*($x*$x + $z*$z)}] [expr {-$x + $k*$y*$z}]] \
        [list [expr {-$y + $k*$x*$z}] [expr {$x + $k*$y*$z}] [expr {1 - $k*($x*$x + $y*$y)}]]]
}

# makes facets the open STL's: its bounds, size (reported through the size
# callback) and report follow; the slices of the old orientation are gone
proc orientSetFacets {facets} {
    set ::stlFacetList $facets
    set ::stlMin {1e30 1e30 1e30}
    set ::stlMax {-1e30 -1e30 -1e30}
    foreach facet $facets {
        foreach v $facet {
            foreach i {0 1 2} c $v {
                if {$c < [lindex $::stlMin $i]} {lset ::stlMin $i $c}
                if {$c > [lindex $::stlMax $i]} {lset ::stlMax $i $c}
            }
        }
    }
    deleteSlices
    set ::stlSize [stlSizeInches [stlInchFactor]]
    set ::stlReport(stlSize) $::stlSize
    set ::stlReport(baseStlSize) [stlSizeInches [expr {[stlInchFactor] / $::stlScale}]]
    if {[llength [info commands raldezaStlSize]]} {
        raldezaStlSize {*}[varDisplayValue stlSize]
    }
}

# orientByFacet down|up|front: turns the model so that the selected facet faces
# the build platform, the top or the front (-Y)
proc orientTurnFacet {which} {
    if {!$::stlIsOpen} {
        return ""
    }
    set target [dict get {down {0 0 -1} up {0 0 1} front {0 -1 0}} $which]
    set n [orientFacetNormal [orientSelectedFacet]]
    set l [orientVecLength $n]
    if {$l == 0} {
        return ""
    }
    set rows [orientRotation [list [expr {[lindex $n 0] / $l}] [expr {[lindex $n 1] / $l}] [expr {[lindex $n 2] / $l}]] $target]
    set facets {}
    foreach facet $::stlFacetList {
        set turned {}
        foreach v $facet {
            set p {}
            foreach row $rows {
                # round off the last bits so that quarter turns keep exact sizes
                lappend p [expr {round([orientVecDot $row $v] * 1e9) / 1e9}]
            }
            lappend turned $p
        }
        lappend facets $turned
    }
    lappend ::orientUndo $::stlFacetList
    orientSetFacets $facets
    return ""
}

# orientSTL original|undo: back to the orientation the STL was read in, or to the one before
proc orientRestore {which} {
    if {!$::stlIsOpen} {
        return ""
    }
    if {$which eq "original"} {
        lappend ::orientUndo $::stlFacetList
        orientSetFacets $::stlOriginalFacets
    } elseif {[llength $::orientUndo]} {
        set facets [lindex $::orientUndo end]
        set ::orientUndo [lrange $::orientUndo 0 end-1]
        orientSetFacets $facets
    }
    return ""
}

# `setGlobal currentLayerZ {z}` (and every other write) lands on the layer that
# holds height z: the first whose top is at or above it, clamped to the bottom and top layers
proc orientLandOnLayer {args} {
    if {![llength $::layerZs]} {
        return
    }
    set z $::currentLayerZ
    if {![string is double -strict $z]} {
        set z [lindex $::layerZs end]
    }
    foreach layerZ $::layerZs {
        if {$layerZ >= $z - 1e-6} {
            set ::currentLayerZ $layerZ
            return
        }
    }
    set ::currentLayerZ [lindex $::layerZs end]
}
trace add variable ::currentLayerZ write orientLandOnLayer

# the envelope X, Y, Z of the current printer type, in inches
proc orientEnvelope {} {
    return [lrange [set ::$::modelerType:envelope] 1 3]
}

# orientSectionPart ""|left|right: the min and max corners and the volume (STL units) of the
# open STL, or of its section left of the section line (from the part's minimum X) or right of
# it. Each facet is cut at the line; the volume is taken about a point on the line, so that the
# cut face adds nothing to it.
proc orientSectionPart {side} {
    if {$side eq ""} {
        return [list $::stlMin $::stlMax [expr {abs($::stlRawVolume)}]]
    }
    set cut [expr {[lindex $::stlMin 0] + $::sectionLineX / [stlInchFactor]}]
    set keep [expr {$side eq "left" ? 1 : -1}]
    set min {1e30 1e30 1e30}
    set max {-1e30 -1e30 -1e30}
    set volume 0.0
    foreach facet $::stlFacetList {
        # the part of the facet on the kept side, a polygon about the point (cut, 0, 0)
        set poly {}
        foreach a $facet b [concat [lrange $facet 1 end] [lrange $facet 0 0]] {
            set da [expr {$keep * ($cut - [lindex $a 0])}]
            set db [expr {$keep * ($cut - [lindex $b 0])}]
            if {$da >= 0} {
                lappend poly [orientVecSub $a [list $cut 0 0]]
            }
            if {($da < 0) != ($db < 0)} {
                set t [expr {$da / ($da - $db)}]
                lappend poly [list 0 [expr {[lindex $a 1] + ([lindex $b 1] - [lindex $a 1]) * $t}] \
                    [expr {[lindex $a 2] + ([lindex $b 2] - [lindex $a 2]) * $t}]]
            }
        }
        foreach v $poly {
            foreach i {0 1 2} c $v {
                if {$c < [lindex $min $i]} {lset min $i $c}
                if {$c > [lindex $max $i]} {lset max $i $c}
            }
        }
        for {set i 2} {$i < [llength $poly]} {incr i} {
            set n [orientVecCross [lindex $poly $i-1] [lindex $poly $i]]
            set volume [expr {$volume + [orientVecDot [lindex $poly 0] $n] / 6.0}]
        }
    }
    lset min 0 [expr {[lindex $min 0] + $cut}]
    lset max 0 [expr {[lindex $max 0] + $cut}]
    return [list $min $max [expr {abs($volume)}]]
}
