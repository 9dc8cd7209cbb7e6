# insight_stl.tcl -- part of the stand-in for the product's native engine
# (insight.dll, model preparation). Sourced by insight.tcl, after common.tcl.
#
# openSTL {path}     reads an ASCII or binary STL for its size and facets; a file
#                    that is no STL leaves the open one.
# processSTL {cmb}   writes a CMB for the open STL (the layout CmbInfo.cs reads) and
#                    sets ::layerZs, so that slicesExist answers "true". The block of
#                    a layer that holds a pause point (::pauseZs) carries the word
#                    "pause" before its end. While sectioning is on (::sectionV) it
#                    writes the left section; doRightSectionWrap processes the right one;
#                    processing again keeps the slices' pauses and section.
# deleteSlices       drops the slices, their pauses and section (ButtonPanel
#                    DeleteLayersWithPrompt, a new STL or orientation).
#
# raldezaProgress and raldezaStlSize (the size in display units) are registered by the engine's C part;
# they are called only when they exist, so that plain tclsh can run this file.

set ::partMaterial ABS
set ::supportMaterial SR10
set ::partTip T16
set ::supportTip T12
set ::buildVersion "4.0 (stand-in)"
set ::processCanceled false

proc deleteSlices {} {
    set ::layerZs {}
    set ::currentLayerZ 0
    set ::pauseZs {}
    set ::sectionPart ""
    return ""
}

# STL units -> inches, times the STL scale
proc stlInchFactor {} {
    set f [expr {double($::stlScale)}]
    if {$::stlUnits eq "mm"} {
        set f [expr {$f / 25.4}]
    }
    return $f
}

# adds one facet (three "x y z" vertices) to the open STL's counts
proc stlAddFacet {v1 v2 v3} {
    set ids {}
    foreach v [list $v1 $v2 $v3] {
        lassign $v x y z
        set key "[expr {double($x)}],[expr {double($y)}],[expr {double($z)}]"
        if {![info exists ::stlVertexIds($key)]} {
            set ::stlVertexIds($key) [array size ::stlVertexIds]
        }
        lappend ids $::stlVertexIds($key)
        foreach i {0 1 2} c [list $x $y $z] {
            if {$c < [lindex $::stlMin $i]} {lset ::stlMin $i $c}
            if {$c > [lindex $::stlMax $i]} {lset ::stlMax $i $c}
        }
    }
    lassign $ids a b c
    foreach {a b} [list $a $b $b $c $c $a] {
        set key [expr {$a < $b ? "$a,$b" : "$b,$a"}]
        incr ::stlEdgeUses($key)
    }
    # signed volume of the tetrahedron (origin, v1, v2, v3)
    lassign $v1 x1 y1 z1
    lassign $v2 x2 y2 z2
    lassign $v3 x3 y3 z3
    set ::stlRawVolume [expr {$::stlRawVolume + ($x1*($y2*$z3 - $z2*$y3)
        - $y1*($x2*$z3 - $z2*$x3) + $z1*($x2*$y3 - $y2*$x3)) / 6.0}]
    incr ::stlFacets
    lappend ::stlFacetList [list $v1 $v2 $v3]
}

proc openSTL {path} {
    if {[catch {open $path rb} f]} {
        return "Unable to open STL file $path"
    }
    set data [read $f]
    close $f

    # the new file's facets, checked before the open model is dropped
    set facets {}
    set size [string length $data]
    set fileFacets -1
    if {$size >= 84} {
        binary scan $data @80iu fileFacets
    }
    if {$fileFacets >= 0 && $size == 84 + 50 * $fileFacets} {
        # binary STL: 80-byte header, count, 50 bytes a facet
        set comment [string trim [string map [list \0 ""] [string range $data 0 79]]]
        for {set i 0} {$i < $fileFacets} {incr i} {
            binary scan $data @[expr {84 + 50 * $i + 12}]r9 c
            lappend facets [list [lrange $c 0 2] [lrange $c 3 5] [lrange $c 6 8]]
        }
    } elseif {[regexp {^\s*solid([^\n]*)} $data -> comment]} {
        set comment [string trim $comment]
        set vertices {}
        foreach {-> x y z} [regexp -all -inline {vertex\s+(\S+)\s+(\S+)\s+(\S+)} $data] {
            lappend vertices [list $x $y $z]
            if {[llength $vertices] == 3} {
                lappend facets $vertices
                set vertices {}
            }
        }
        set fileFacets [regexp -all {facet\s+normal} $data]
    } else {
        return "Invalid STL file $path"
    }
    if {[llength $facets] == 0} {
        return "No facets in STL file $path"
    }

    array unset ::stlVertexIds
    array unset ::stlEdgeUses
    array set ::stlVertexIds {}
    array set ::stlEdgeUses {}
    set ::stlMin {1e30 1e30 1e30}
    set ::stlMax {-1e30 -1e30 -1e30}
    set ::stlRawVolume 0.0
    set ::stlFacets 0
    set ::stlFacetList {}
    set ::stlIsOpen false
    set ::stlScale 1.0
    deleteSlices
    foreach facet $facets {
        stlAddFacet {*}$facet
    }

    set freeEdges 0
    foreach {key uses} [array get ::stlEdgeUses] {
        if {$uses == 1} {incr freeEdges}
    }

    array unset ::stlReport
    foreach field {flipNormals useNormals curveBadFacet curveBadFacetOrient
        openCurves selfIntersectCurves smallCurves autoClose mergedCurves} {
        set ::stlReport($field) 0
    }
    set ::stlReport(stlPath) $path
    set ::stlReport(stlComment) $comment
    set ::stlReport(fileFacetCount) $fileFacets
    set ::stlReport(facetCount) $::stlFacets
    set ::stlReport(uniqueEdges) [array size ::stlEdgeUses]
    set ::stlReport(uniqueVertices) [array size ::stlVertexIds]
    set ::stlReport(freeEdges) $freeEdges
    set ::stlReport(memorySize) [expr {$size / 1024.0}]

    set ::stlPath $path
    set ::stlOriginalFacets $::stlFacetList
    set ::orientUndo {}
    set ::stlIsOpen true
    set ::stlSize [stlSizeInches [stlInchFactor]]
    set ::stlReport(baseStlSize) [stlSizeInches [expr {[stlInchFactor] / $::stlScale}]]
    set ::stlReport(stlSize) $::stlSize
    if {[llength [info commands raldezaStlSize]]} {
        raldezaStlSize {*}[varDisplayValue stlSize]
    }
    return ""
}

# size X Y Z of the open STL, its units times factor
proc stlSizeInches {factor} {
    set s {}
    foreach lo $::stlMin hi $::stlMax {
        lappend s [expr {($hi - $lo) * $factor}]
    }
    return $s
}

# int32 length + the bytes, as the CMB stores strings
proc cmbString {s} {
    set s [encoding convertto utf-8 $s]
    return [binary format i [string length $s]]$s
}

proc processSTL {cmbPath} {
    set ::processCanceled false
    set pauseZs $::pauseZs
    set section [expr {$::sectionV ? "left" : $::sectionPart}]
    deleteSlices
    if {!$::stlIsOpen} {
        return "No STL file is open"
    }
    set f [stlInchFactor]
    lassign [orientSectionPart $section] min max volume
    set lo {}
    set hi {}
    set size {}
    foreach a $min b $max {
        lappend lo [expr {$a * $f}]
        lappend hi [expr {$b * $f}]
        lappend size [expr {($b - $a) * $f}]
    }
    lassign $size w d h
    set sliceHeight [expr {double($::sliceHeight)}]
    set numLayers [expr {max(1, int(ceil($h / $sliceHeight - 1e-9)))}]
    set partVolume [raldezaPartVolume [expr {$volume * $f * $f * $f}]]
    set supportVolume [raldezaSupportVolume $w $d $sliceHeight]
    # stand-in estimate: one cubic inch an hour plus 10 s a layer
    set timeEstimate [expr {int($partVolume * 3600 + $numLayers * 10)}]

    set head1 "3 3 [binary format c4 {14 8 5 1}]"
    append head1 [binary format rrr $sliceHeight $partVolume $supportVolume]
    append head1 [cmbString $::partMaterial] [cmbString $::supportMaterial]
    append head1 [binary format r6r12 [concat $lo $hi] [lrepeat 12 0.0]]
    append head1 [binary format i $numLayers]
    set head2 [cmbString "CatalystEX!!!!!$::userName"]
    append head2 [binary format i 1] [cmbString [file tail $::stlPath]]
    foreach s [list $::buildVersion $::modelerType $::partTip $::supportTip] {
        append head2 [cmbString $s]
    }
    append head2 [binary format i $timeEstimate]
    # opcode payload sizes, then the footprint (relative to bbox min) as one contour
    append head2 [binary format ciiiii 0x10 2 0x11 4 0x12 8]
    append head2 [binary format cici 0x11 1 0x11 4]
    foreach {x y} [list 0.0 0.0 $w 0.0 $w $d 0.0 $d] {
        append head2 [binary format crr 0x12 $x $y]
    }
    # one block a layer (0x05, f32 z, "pause" when the build pauses there, 0x0b), then 07 03,
    # the layer offsets, the trailer
    set layerStart [expr {[string length $head1] + 4 + [string length $head2]}]
    set layers ""
    set offsets ""
    set zs {}
    set batch [expr {max(1, $numLayers / 20)}]
    for {set i 0} {$i < $numLayers} {incr i} {
        if {$i % $batch == 0} {
            if {[llength [info commands raldezaProgress]]} {
                raldezaProgress [expr {100 * $i / $numLayers}] "Slicing"
            }
            if {$::processCanceled} {
                return "canceled"
            }
        }
        set z [expr {[lindex $lo 2] + ($i + 1) * $sliceHeight}]
        lappend zs $z
        append offsets [binary format i [expr {$layerStart + [string length $layers]}]]
        set pause ""
        foreach p $pauseZs {
            if {$p <= $z + 1e-6 && ($i == 0 || $p > $z - $sliceHeight + 1e-6)} {
                set pause pause
            }
        }
        append layers [binary format cr 0x05 $z]$pause[binary format c 0x0b]
    }
    set indexOffset [expr {$layerStart + [string length $layers] + 2}]
    if {[catch {open $cmbPath wb} out]} {
        return "Unable to write CMB file $cmbPath"
    }
    puts -nonewline $out $head1[binary format i $indexOffset]$head2$layers[binary format cc 7 3]
    puts -nonewline $out $offsets[binary format iii $indexOffset $numLayers 0]
    close $out
    if {[llength [info commands raldezaProgress]]} {
        raldezaProgress 100 "Slicing"
    }
    set ::layerZs $zs
    set ::currentLayerZ [lindex $zs end]
    set ::pauseZs $pauseZs
    set ::sectionPart $section
    set ::lastCmbPath $cmbPath
    return ""
}
