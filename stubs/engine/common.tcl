# Stand-in for the product's native engines (insight.dll, spdqdll.dll, admindll.dll):
# what the three engine interpreters share. Sourced by insight.tcl, spdq.tcl and admin.tcl.
# Lengths are kept in inches; display values follow ::displayUnits (inches or mm).

set ::displayUnits inches
set ::userName [expr {[info exists ::env(USER)] ? $::env(USER) : $::tcl_platform(user)}]
set ::tempFileDir [file join [expr {[info exists ::env(TMPDIR)] ? $::env(TMPDIR) : "/tmp"}] catalystex-$::userName]
file mkdir $::tempFileDir
set ::currentModeler ""
set ::raldezaRPCMessage ""

# Printer types: type {classes} {envelope X Y Z in inches} {slice heights in inches}
# Classes: P (Dimension family), H (high-resolution P), S (Mojo), T (Titan/Fortus), VT2 (Fortus 360/400/900mc),
# QM (Maxum/Quantum), UPrint, BuildMode (takes a build mode with the job).
foreach {type classes envelope slices} {
    oahu      {P}          {10 10 12}     {0.010 0.013}
    kona      {P}          {10 10 12}     {0.010 0.013}
    bst1230   {P}          {10 10 12}     {0.010 0.013}
    sst1230   {P}          {10 10 12}     {0.010 0.013}
    dimension {P}          {8 8 12}       {0.010 0.013}
    schooner  {P}          {8 8 12}       {0.010 0.013}
    lanai     {P H}        {8 8 12}       {0.007 0.010}
    hana      {P UPrint}   {8 6 6}        {0.010}
    paia      {P UPrint}   {8 6 6}        {0.010 0.013}
    kaila     {P UPrint}   {8 6 6}        {0.010}
    molokai   {P UPrint}   {8 8 6}        {0.010 0.013}
    lahaina   {P UPrint}   {8 6 6}        {0.010}
    kapalua   {P UPrint}   {8 8 6}        {0.010}
    mariner   {P}          {8 8 12}       {0.007 0.010 0.013}
    spinnaker {P H}        {8 8 12}       {0.007 0.010 0.013}
    200mc     {P H}        {8 8 12}       {0.010 0.013}
    kapaa     {P H}        {10 10 12}     {0.007 0.010 0.013}
    waikiki   {P H}        {10 10 12}     {0.007 0.010 0.013}
    solo      {S}          {5 5 5}        {0.007}
    fox       {T}          {16 14 16}     {0.007 0.010 0.013 0.020}
    titanti   {T}          {16 14 16}     {0.007 0.010 0.013 0.020}
    vt2l      {T VT2 BuildMode} {16 14 16} {0.005 0.007 0.010 0.013}
    vt2s      {T VT2 BuildMode} {14 10 10} {0.005 0.007 0.010 0.013}
    mc360     {T VT2 BuildMode} {14 10 10} {0.005 0.007 0.010}
    mc360l    {T VT2 BuildMode} {16 14 16} {0.005 0.007 0.010}
    lffs      {T VT2 BuildMode} {36 24 36} {0.010 0.013 0.020}
    caesara   {T}          {14 10 10}     {0.007 0.010 0.013}
    caesarx   {T}          {24 20 24}     {0.010 0.013 0.020}
    caesarb   {T}          {14 10 10}     {0.007 0.010 0.013}
    caesarc   {T}          {16 14 16}     {0.007 0.010 0.013}
    quantum   {QM}         {23.6 19.7 23.6} {0.010 0.013 0.020}
    fdm1650   {QM}         {10 10 10}     {0.010 0.013}
    fdm2000   {QM}         {10 10 12}     {0.010 0.013}
    fdm3000   {QM}         {10 10 16}     {0.007 0.010 0.013}
} {
    set ::modelerClasses($type) $classes
    set ::sliceHeights($type) $slices
    lassign $envelope x y z
    set ::$type:envelope [list inches $x $y $z]
    set ::$type:buildLimit [list inches $x $y $z]
    set ::$type:packGutterX 0.2
    set ::$type:packGutterY 0.2
    set ::$type:timeEstFactor 1.0
    if {"VT2" in $classes && $y > 10} {
        set ::$type:buildLimitSmall {inches 14 10 10}
    }
}
set ::modelerType sst1230

# Option variables: ::modes(<var>) = {key English name ...}, ::default(<var>) = key.
array set ::modes {
    modelerType {}
    stlUnits {inches Inches mm Millimeters}
    partInteriorStyle {solid Solid sparseHigh {Sparse - high density} sparseLow {Sparse - low density}}
    supportType {basic Basic smart SMART surround Surround sparse Sparse}
}
foreach type [lsort [array names ::modelerClasses]] {
    lappend ::modes(modelerType) $type $type
}
array set ::default {modelerType sst1230 stlUnits inches partInteriorStyle solid supportType smart}
foreach var {stlUnits partInteriorStyle supportType} {
    set ::$var $::default($var)
}
set ::defaultStlUnits $::default(stlUnits)

proc setVar {name value} {
    set ::$name $value
}

proc setGlobal {name value} {
    set ::$name $value
}

# vardata <var> -modes | -default
proc vardata {var option} {
    switch -- $option {
        -modes { return [dict keys $::modes($var)] }
        -default { return $::default($var) }
    }
    error "vardata: unknown option $option"
}

proc lengthToDisplay {inches} {
    if {$::displayUnits eq "mm"} {
        return [format %.4f [expr {$inches * 25.4}]]
    }
    return [format %.4f $inches]
}

# varDisplayValue <var> ?key?: the English name of a mode, or the variable's value in display units.
proc varDisplayValue {var {key ""}} {
    if {$key ne ""} {
        return [dict get $::modes($var) $key]
    }
    set value [set ::$var]
    switch -- $var {
        sliceHeight - currentLayerZ { return [lengthToDisplay $value] }
        stlSize {
            set out {}
            foreach v $value { lappend out [lengthToDisplay $v] }
            return [join $out " "]
        }
        modelerType - stlUnits - partInteriorStyle - supportType {
            if {[dict exists $::modes($var) $value]} { return [dict get $::modes($var) $value] }
        }
    }
    return $value
}

# getPossibleValuesList <var> length: the values the current printer type allows, in display units.
proc getPossibleValuesList {var kind} {
    set out {}
    foreach v $::sliceHeights($::modelerType) {
        lappend out [lengthToDisplay $v]
    }
    return $out
}

# tempFilename <path> ?create?: a name like path that no file has yet.
proc tempFilename {path {create ""}} {
    set dir [file dirname $path]
    set tail [file tail $path]
    set dot [string first . $tail]
    if {$dot < 0} { set dot [string length $tail] }
    set stem [string range $tail 0 [expr {$dot - 1}]]
    set ext [string range $tail $dot end]
    set name $path
    for {set i 1} {[file exists $name]} {incr i} {
        set name [file join $dir $stem$i$ext]
    }
    if {$create eq "create"} {
        close [open $name w]
    }
    return $name
}

proc areFilesIdentical {a b} {
    if {![file isfile $a] || ![file isfile $b] || [file size $a] != [file size $b]} {
        return false
    }
    set fa [open $a rb]
    set fb [open $b rb]
    set same [expr {[read $fa] eq [read $fb]}]
    close $fa
    close $fb
    return [expr {$same ? "true" : "false"}]
}

# ---- The printer stand-in: one folder per printer IP under $RALDEZA_PRINTERS ----

proc raldezaPrintersDir {} {
    if {[info exists ::env(RALDEZA_PRINTERS)] && $::env(RALDEZA_PRINTERS) ne ""} {
        return $::env(RALDEZA_PRINTERS)
    }
    return [file join $::env(HOME) .catalystex printers]
}

# The printer's folder, or "" when no printer answers at ip.
proc raldezaPrinter {ip} {
    set dir [file join [raldezaPrintersDir] $ip]
    if {$ip eq "" || ![file isdirectory $dir]} {
        return ""
    }
    return $dir
}

# The IP of the printer named name in modeler.setup, "" when none. The program keeps modeler.setup in its
# data folder under the common application data folder (Mono: /usr/share); the newest one that names it counts.
proc raldezaModelerIP {name} {
    set setups [concat [glob -nocomplain /usr/share/*/*/modelers/modeler.setup] [glob -nocomplain /usr/share/*/*/*/modelers/modeler.setup]]
    foreach setup [lsort -command {apply {{a b} {expr {[file mtime $b] - [file mtime $a]}}}} $setups] {
        set f [open $setup r]
        set lines [split [read $f] \n]
        close $f
        foreach line $lines {
            if {![catch {lindex $line 0} entry] && $entry eq $name && [llength $line] > 2} {
                return [lindex $line 2]
            }
        }
    }
    return ""
}

proc raldezaUnable {ip} {
    return "Error: Unable to establish a connection to the printer at $ip"
}

# The blocks of a status file as an ordered list {name body ...}.
proc raldezaReadStatus {dir} {
    set f [open [file join $dir status] r]
    fconfigure $f -encoding utf-8
    set text [read $f]
    close $f
    set reader [interp create -safe]
    $reader eval {
        set ::order {}
        rename set ::tcl::set
        proc set {name body} {
            if {[regexp {^machineStatus\((.*)\)$} $name -> block]} { lappend ::order $block $body }
        }
    }
    $reader eval $text
    set blocks [$reader eval {::tcl::set ::order}]
    interp delete $reader
    return $blocks
}

proc raldezaWriteStatus {dir blocks} {
    set f [open [file join $dir status] w]
    fconfigure $f -encoding utf-8
    foreach {name body} $blocks {
        puts $f "set machineStatus($name) {$body};"
    }
    close $f
}

# The queue entries of a status as a list of {-key value ...} lists.
proc raldezaQueue {blocks} {
    if {[dict exists $blocks queue]} {
        return [dict get $blocks queue]
    }
    return {}
}

# Writes a new queue and counts the change in general's -modCount.
proc raldezaSetQueue {dir blocks queue} {
    set body "\n"
    foreach item $queue {
        append body "    \{ [string trim $item] \}\n"
    }
    dict set blocks queue $body
    set general [expr {[dict exists $blocks general] ? [dict get $blocks general] : ""}]
    if {[regexp -- {-modCount\s+(\d+)} $general -> count]} {
        regsub -- {-modCount\s+\d+} $general "-modCount [incr count]" general
    } else {
        append general "    -modCount 1\n"
    }
    dict set blocks general $general
    raldezaWriteStatus $dir $blocks
}

proc raldezaModCount {blocks} {
    set count 0
    if {[dict exists $blocks general]} {
        regexp -- {-modCount\s+(\d+)} [dict get $blocks general] -> count
    }
    return $count
}

# raldezaSourceParts <engine>: sources <engine>_*.tcl beside the engine's script, in name order.
proc raldezaSourceParts {engine} {
    foreach f [lsort [glob -nocomplain -directory [file join $::raldezaEngineDir engine] ${engine}_*.tcl]] {
        uplevel #0 [list source $f]
    }
}
