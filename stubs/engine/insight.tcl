# Stand-in for the product's native engine insight.dll (model preparation and view): the variables the
# code reads and the commands it sends. Nothing is drawn and the view commands do nothing.
# The STL commands live in insight_stl.tcl, the other command sets in insight_*.tcl (sourced at the end).

source [file join $::raldezaEngineDir engine common.tcl]

set ::stlScale 1.0
set ::stlIsOpen false
set ::stlSize {0 0 0}
set ::sliceHeight [lindex $::sliceHeights($::modelerType) 0]
set ::currentLayerZ 0
set ::layerZs {}
set ::showToolpath false
set ::shadeToolpath true
set ::viewTheseLayers all
set ::autoCenterToolpath true
set ::useDisplayList true
set ::lastMessage ""
set ::jobNameRight ""
set ::lastCmbPath ""
set ::dynamicBoxMode none
set ::dynamicBoxFunction zoom2
set ::selectMode off
set ::orientation original
set ::doVRegistration false
set ::sectionV false
set ::sectionPart ""
set ::pauseZs {}
foreach v {measureWidth measureHeight measureDiagonal} {
    set ::$v 0
}
array set ::insightString {}
array set ::stlReport {}

# raldezaModelerClass <type> <class>: the class table of common.tcl (isModeler*ClassChar).
proc raldezaModelerClass {type class} {
    return [expr {[info exists ::modelerClasses($type)] && $class in $::modelerClasses($type)}]
}

# A job made for type b builds on type a when both are VT2 class and b's envelope fits in a's.
proc raldezaCompatibleVT2 {a b} {
    if {![raldezaModelerClass $a VT2] || ![raldezaModelerClass $b VT2]} {
        return 0
    }
    lassign [set ::$a:envelope] - ax ay az
    lassign [set ::$b:envelope] - bx by bz
    return [expr {$bx <= $ax && $by <= $ay && $bz <= $az}]
}

# confirmModelerSetup ?dontCheck?: keeps the slice height among the printer type's values.
proc confirmModelerSetup {{check ""}} {
    set heights $::sliceHeights($::modelerType)
    foreach h $heights {
        if {abs($h - $::sliceHeight) < 0.0001} {
            return ""
        }
    }
    set ::sliceHeight [lindex $heights 0]
    return ""
}

# updateSupportTypes: the printer type's support styles (insight_options.tcl: raldezaSupportTypes).
proc updateSupportTypes {} {
    set ::modes(supportType) {}
    foreach key [raldezaSupportTypes] {
        lappend ::modes(supportType) $key [dict get $::raldezaSupportTypeNames $key]
    }
    set ::default(supportType) [expr {"smart" in [raldezaSupportTypes] ? "smart" : [lindex [raldezaSupportTypes] 0]}]
    if {![dict exists $::modes(supportType) $::supportType]} {
        set ::supportType $::default(supportType)
    }
    return ""
}

proc slicesExist {} {
    return [expr {[llength $::layerZs] > 0 ? "true" : "false"}]
}

# viewLayer top|next|previous|bottom: moves ::currentLayerZ among the layers.
proc viewLayer {which} {
    if {[llength $::layerZs] == 0} {
        return ""
    }
    set i [lsearch -real $::layerZs $::currentLayerZ]
    switch -- $which {
        top { set i end }
        bottom { set i 0 }
        next { if {$i < [llength $::layerZs] - 1} { incr i } }
        previous { if {$i > 0} { incr i -1 } }
    }
    set ::currentLayerZ [lindex $::layerZs $i]
    return ""
}

proc pauseAtZ {z} {
    set ::pauseZs [lsort -real -unique [concat $::pauseZs [list $z]]]
    return ""
}

proc clearPause {} {
    set ::pauseZs {}
    return ""
}

proc select {mode} {
    set ::selectMode $mode
    return ""
}

proc setDynamicBoxMode {mode} {
    set ::dynamicBoxMode $mode
    return ""
}

proc orientByFacet {which} {
    set ::orientation $which
    if {$which ne "none"} {
        return [orientTurnFacet $which]
    }
    return ""
}

proc orientSTL {which} {
    set ::orientation $which
    return [orientRestore $which]
}

# isPartTwiceEnvelope: true when the part is wider than two envelopes (it cannot be sectioned).
proc isPartTwiceEnvelope {} {
    lassign [orientEnvelope] ex ey ez
    lassign $::stlSize x y z
    return [expr {$::stlIsOpen && $x > 2 * $ex ? "true" : "false"}]
}

# isSectionLineValid: the line (X from the model's left, inches) leaves a part on each side that fits the envelope.
proc isSectionLineValid {} {
    lassign [orientEnvelope] ex ey ez
    set x [lindex $::stlSize 0]
    set valid [expr {$::stlIsOpen && $::sectionV && $::sectionLineX > 0 && $::sectionLineX < $x
        && $::sectionLineX <= $ex && $x - $::sectionLineX <= $ex}]
    return [expr {$valid ? "true" : "false"}]
}

proc sectionVInit {} {
    set ::sectionV true
    return ""
}

proc sectionVExit {} {
    set ::sectionV false
    return ""
}

proc doVRegistrationNotify {name element} {
    return ""
}

proc sectionDrawMidpointLine {} {
    set ::sectionLineX [expr {[lindex $::stlSize 0] / 2.0}]
    return ""
}

# doRightSectionWrap: processes the right-hand section into the next job, named after the STL,
# <stem>_right.cmb beside the CMB processed last.
proc doRightSectionWrap {} {
    if {$::stlIsOpen && $::lastCmbPath ne ""} {
        set ::jobNameRight [file rootname [file tail $::stlPath]]_right
        set ::sectionPart right
        return [processSTL [file join [file dirname $::lastCmbPath] $::jobNameRight.cmb]]
    }
    return ""
}

# The renderer: nothing is drawn.
foreach cmd {view viewCustomFit viewEnvelopeFit viewsphere redisplay loadColorData makeGLWindow resizeGLWindow} {
    proc $cmd {args} { return "" }
}

# The other command sets of this engine: insight_*.tcl beside this file.
raldezaSourceParts insight
