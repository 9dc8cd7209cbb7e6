# Stand-in for the product's native engine spdqdll.dll (sending jobs, printer status and queue, pack geometry).
# A printer is a folder named by its IP under $RALDEZA_PRINTERS holding its `status` file (common.tcl).

source [file join $::raldezaEngineDir engine common.tcl]

set ::connectedIP ""
set ::buildTimeEstFactor 1.0
set ::wantEstTime false

# makeConnection <ip> ?user?
proc makeConnection {ip {user ""}} {
    if {[raldezaPrinter $ip] eq ""} {
        return [raldezaUnable $ip]
    }
    set ::connectedIP $ip
    return ""
}

# establishConnection ?ip?: checks the printer of the last connection.
proc establishConnection {{ip ""}} {
    if {$ip eq ""} {
        set ip $::connectedIP
    }
    if {$ip eq ""} {
        return ""
    }
    return [makeConnection $ip]
}

# currentModelerChanged: the connection follows the current modeler (setVar currentModeler {<name>}).
proc currentModelerChanged {name element} {
    set ip [raldezaModelerIP $::currentModeler]
    if {$ip ne ""} {
        set ::connectedIP $ip
    }
    return ""
}

# getStatus <ip> <file>: the printer's status file copied to file.
proc getStatus {ip file} {
    set dir [raldezaPrinter $ip]
    if {$dir eq ""} {
        return [raldezaUnable $ip]
    }
    if {![file isfile [file join $dir status]]} {
        return "Error: Not responding"
    }
    file copy -force [file join $dir status] $file
    return ""
}

# The header of a CMB (or gzipped CMB) file as a dict (the layout CmbInfo.cs reads); errors when unreadable.
proc raldezaCmbHeader {path} {
    set f [open $path rb]
    set data [read $f]
    close $f
    if {[string range $data 0 1] eq "\x1f\x8b"} {
        set data [zlib gunzip $data]
    }
    set pos 20
    set str {
        binary scan $data @${pos}i len
        set s [string range $data [expr {$pos + 4}] [expr {$pos + 3 + $len}]]
        incr pos [expr {4 + $len}]
        set s
    }
    binary scan $data @8rrr h(sliceHeight) h(partVolume) h(supportVolume)
    set h(partMaterial) [eval $str]
    set h(supportMaterial) [eval $str]
    binary scan $data @${pos}r6r12ii h(boundingBox) h(unknown) h(numLayers) -
    incr pos [expr {18 * 4 + 8}]
    set h(comment) [eval $str]
    binary scan $data @${pos}i n
    incr pos 4
    set h(names) {}
    for {set i 0} {$i < $n} {incr i} {
        lappend h(names) [eval $str]
    }
    foreach field {buildVersion machineType partTip supportTip} {
        set h($field) [eval $str]
    }
    binary scan $data @${pos}i h(timeEstimate)
    incr pos 4
    # the footprint contours: opcode sizes (0x10), 0x11 nContours, each 0x11 nPts and nPts x (0x12, x, y)
    set h(contours) {}
    if {[binary scan $data @${pos}ci op n] == 2 && $op == 0x10} {
        incr pos [expr {5 + 8 * $n}]
        binary scan $data @[expr {$pos + 1}]i n
        incr pos 5
        for {set i 0} {$i < $n} {incr i} {
            binary scan $data @[expr {$pos + 1}]i m
            incr pos 5
            set pts {}
            for {set j 0} {$j < $m} {incr j} {
                binary scan $data @[expr {$pos + 1}]rr x y
                lappend pts $x $y
                incr pos 9
            }
            lappend h(contours) $pts
        }
    }
    return [array get h]
}

# The fields of a CMB header that a queue entry shows.
proc raldezaCmbInfo {path} {
    set h [raldezaCmbHeader $path]
    return [list -partTip [dict get $h partTip] -supportTip [dict get $h supportTip] \
        -partMatlName [dict get $h partMaterial] -supportMatlName [dict get $h supportMaterial] \
        -partTotalMatl [format %.2f [dict get $h partVolume]] -supportTotalMatl [format %.2f [dict get $h supportVolume]] \
        -estimatedBuildTime [dict get $h timeEstimate] -pack [join [dict get $h names] ,]]
}

# sendFileCMB <ip> <job> <user> <pack>: the job file copied into the printer's folder as <jobid>-<file name>
# (a file of its own for each queued job) and queued.
proc sendFileCMB {ip job user pack} {
    set dir [raldezaPrinter $ip]
    if {$dir eq ""} {
        return [raldezaUnable $ip]
    }
    if {![file isfile [file join $dir status]]} {
        return "Error: Not responding"
    }
    set blocks [raldezaReadStatus $dir]
    set queue [raldezaQueue $blocks]
    set jobid 0
    foreach item $queue {
        if {[dict exists $item -jobid] && [dict get $item -jobid] > $jobid} {
            set jobid [dict get $item -jobid]
        }
    }
    file copy -force $job [file join $dir [incr jobid]-[file tail $job]]
    if {[catch {raldezaCmbInfo $job} info]} {
        set info [list -estimatedBuildTime 0 -pack [file tail $job]]
    }
    lappend queue [concat [list -jobName $pack -jobid $jobid -owner $user -submitTime [clock seconds]] $info]
    raldezaSetQueue $dir $blocks $queue
    return ""
}

# sendScript DeleteFromQueue <jobid> <modCount> | ReorderQueue <jobid> <position> <modCount>
proc sendScript {script args} {
    set dir [raldezaPrinter $::connectedIP]
    if {$dir eq ""} {
        return [raldezaUnable $::connectedIP]
    }
    set blocks [raldezaReadStatus $dir]
    if {[lindex $args end] != [raldezaModCount $blocks]} {
        return "Error: The queue has changed"
    }
    set queue [raldezaQueue $blocks]
    set jobid [lindex $args 0]
    set index -1
    for {set i 0} {$i < [llength $queue]} {incr i} {
        if {[dict exists [lindex $queue $i] -jobid] && [dict get [lindex $queue $i] -jobid] == $jobid} {
            set index $i
        }
    }
    if {$index < 0} {
        return "Error: No job $jobid in the queue"
    }
    set item [lindex $queue $index]
    set queue [lreplace $queue $index $index]
    switch -- $script {
        DeleteFromQueue {}
        ReorderQueue { set queue [linsert $queue [expr {[lindex $args 1] - 1}] $item] }
        default { return "Error: Unknown script $script" }
    }
    raldezaSetQueue $dir $blocks $queue
    return ""
}

# ClientGetStatusFile <name> <ip> <timeoutMS> <file>: 0 when the status file was written.
proc ClientGetStatusFile {name ip timeout file} {
    return [expr {[getStatus $ip $file] eq "" ? 0 : 1}]
}

# ClientGetJobLogFile <name> <ip> <timeoutMS> <file>: the printer's raw job log (`joblog` in its folder).
proc ClientGetJobLogFile {name ip timeout file} {
    set dir [raldezaPrinter $ip]
    if {$dir eq "" || ![file isfile [file join $dir joblog]]} {
        return 1
    }
    file copy -force [file join $dir joblog] $file
    return 0
}

# ---- Pack geometry: the footprint box {xmin ymin xmax ymax} (inches) of each pack model ----

array set ::cmbBox {}
set ::packGutter 0.0
set ::envelopeSize {0 0}

# AddCmb <modelNumber> <xmin> <ymin> <xmax> <ymax>: a model placed in the pack.
proc AddCmb {n xmin ymin xmax ymax} {
    set ::cmbBox($n) [list $xmin $ymin $xmax $ymax]
    return ""
}

proc RemoveCmb {n} {
    unset -nocomplain ::cmbBox($n)
    return ""
}

proc MoveCmb {n dx dy} {
    lassign $::cmbBox($n) x0 y0 x1 y1
    set ::cmbBox($n) [list [expr {$x0 + $dx}] [expr {$y0 + $dy}] [expr {$x1 + $dx}] [expr {$y1 + $dy}]]
    return ""
}

# MoveEnvelopeOrigin <x> <y>: the envelope's corner moves, so every model moves the other way.
proc MoveEnvelopeOrigin {x y} {
    foreach n [array names ::cmbBox] {
        MoveCmb $n [expr {-$x}] [expr {-$y}]
    }
    return ""
}

proc SetGutter {g} {
    set ::packGutter $g
    return ""
}

proc SetEnvelopeSize {w h} {
    set ::envelopeSize [list $w $h]
    return ""
}

# Two models overlap when their boxes come closer than the gutter.
proc raldezaCmbsOverlap {a b} {
    lassign $::cmbBox($a) ax0 ay0 ax1 ay1
    lassign $::cmbBox($b) bx0 by0 bx1 by1
    set g $::packGutter
    return [expr {$ax0 < $bx1 + $g && $bx0 < $ax1 + $g && $ay0 < $by1 + $g && $by0 < $ay1 + $g}]
}

# CmbFits <modelNumber>: inside the envelope and clear of the other models.
proc CmbFits {n} {
    if {![info exists ::cmbBox($n)]} {
        return "cmbPackFailure"
    }
    lassign $::cmbBox($n) x0 y0 x1 y1
    lassign $::envelopeSize w h
    if {$x0 < 0 || $y0 < 0 || $x1 > $w || $y1 > $h} {
        return "cmbPackFailure"
    }
    foreach other [array names ::cmbBox] {
        if {$other ne $n && [raldezaCmbsOverlap $n $other]} {
            return "cmbPackFailure"
        }
    }
    return "cmbPackSuccess"
}

# PackCmbOverlapAll <modelNumbers>: 1 for each model that overlaps another of the list, else 0.
proc PackCmbOverlapAll {models} {
    set out {}
    foreach a $models {
        set hit 0
        foreach b $models {
            if {$a ne $b && [info exists ::cmbBox($a)] && [info exists ::cmbBox($b)] && [raldezaCmbsOverlap $a $b]} {
                set hit 1
            }
        }
        lappend out $hit
    }
    return $out
}

proc raldezaCmbString {s} {
    return [binary format i [string length $s]]$s
}

# packCmbs <list.pck> <job> <comment>: the parts of list.pck merged into one gzipped job: each part's
# footprint contours turned by its angle, shifted by its shift and put at its footprint corner, the bounding
# box joined, volumes, times and part names summed, the comment kept; "" when written.
proc packCmbs {list job comment} {
    set f [open $list r]
    set lines [split [string trim [read $f]] "\n"]
    close $f
    set parts {}
    set lo {1e30 1e30 1e30}
    set hi {-1e30 -1e30 -1e30}
    set partVolume 0.0
    set supportVolume 0.0
    set time 0
    set layers 0
    set names {}
    set contours {}
    foreach line $lines {
        lassign $line path fxmin fymin rotate shiftX shiftY
        set h [raldezaCmbHeader $path]
        if {$parts eq ""} {
            set first $h
        }
        lappend parts $h
        lassign [dict get $h boundingBox] x0 y0 z0 x1 y1 z1
        set w [expr {$x1 - $x0}]
        set d [expr {$y1 - $y0}]
        set a [expr {$rotate * acos(-1) / 180.0}]
        set place [list [expr {cos($a)}] [expr {sin($a)}] [expr {$fxmin + $shiftX}] [expr {$fymin + $shiftY}]]
        foreach {x y} [raldezaPlace $place [list 0 0 $w 0 $w $d 0 $d]] {
            lset lo 0 [expr {min([lindex $lo 0], $x)}]
            lset lo 1 [expr {min([lindex $lo 1], $y)}]
            lset hi 0 [expr {max([lindex $hi 0], $x)}]
            lset hi 1 [expr {max([lindex $hi 1], $y)}]
        }
        lset lo 2 [expr {min([lindex $lo 2], $z0)}]
        lset hi 2 [expr {max([lindex $hi 2], $z1)}]
        foreach c [dict get $h contours] {
            lappend contours [raldezaPlace $place $c]
        }
        set partVolume [expr {$partVolume + [dict get $h partVolume]}]
        set supportVolume [expr {$supportVolume + [dict get $h supportVolume]}]
        incr time [dict get $h timeEstimate]
        set layers [expr {max($layers, [dict get $h numLayers])}]
        lappend names {*}[dict get $h names]
    }
    if {$parts eq ""} {
        return "No parts to pack"
    }
    set data "3 3 [binary format c4 {14 8 5 1}]"
    append data [binary format rrr [dict get $first sliceHeight] $partVolume $supportVolume]
    append data [raldezaCmbString [dict get $first partMaterial]] [raldezaCmbString [dict get $first supportMaterial]]
    append data [binary format r6r12ii [concat $lo $hi] [lrepeat 12 0.0] $layers 0]
    append data [raldezaCmbString $comment] [binary format i [llength $names]]
    foreach name $names {
        append data [raldezaCmbString $name]
    }
    foreach field {buildVersion machineType partTip supportTip} {
        append data [raldezaCmbString [dict get $first $field]]
    }
    append data [binary format i [expr {int($time * $::buildTimeEstFactor)}]]
    # the contours, relative to the joined box's corner as in a part's CMB
    append data [binary format ciiiiici 0x10 2 0x11 4 0x12 8 0x11 [llength $contours]]
    foreach c $contours {
        append data [binary format ci 0x11 [expr {[llength $c] / 2}]]
        foreach {x y} $c {
            append data [binary format crr 0x12 [expr {$x - [lindex $lo 0]}] [expr {$y - [lindex $lo 1]}]]
        }
    }
    set out [open $job wb]
    puts -nonewline $out [zlib gzip $data]
    close $out
    return ""
}

# The points {x y ...} turned by {cos sin} and moved by {dx dy}, as place {cos sin dx dy} says.
proc raldezaPlace {place pts} {
    lassign $place c s dx dy
    set out {}
    foreach {x y} $pts {
        lappend out [expr {$x * $c - $y * $s + $dx}] [expr {$x * $s + $y * $c + $dy}]
    }
    return $out
}

# ---- raldeza_saveXmlStatus <file>: the connected printer's status as XML (elements as in StatusFileReader.SaveXML,
# attributes only: times as yyyy-MM-ddTHH:mm:ss, durations as H:mm) ----

# A flat status block {-key value ...} as a dict without the dashes.
proc raldezaFlat {body} {
    set out {}
    if {[catch {llength $body}]} {
        return $out
    }
    foreach {key value} $body {
        set key [string range $key 1 end]
        if {[string match {[0-9]*} $key]} {
            set key _$key
        }
        dict set out $key $value
    }
    return $out
}

proc raldezaXmlElement {name fields} {
    set out "<$name"
    dict for {key value} $fields {
        if {$key in {submitTime serverTime startTime completetime}} {
            if {[string is integer -strict $value] && $value > 0} {
                set value [clock format $value -format %Y-%m-%dT%H:%M:%S]
            }
        } elseif {$key in {estimatedBuildTime buildDuration} && [string is integer -strict $value]} {
            set value [format %d:%02d [expr {$value / 3600}] [expr {$value % 3600 / 60}]]
        }
        append out " $key=\"[string map {& &amp; < &lt; > &gt; \" &quot;} $value]\""
    }
    return "$out/>\n"
}

# The inline schema of a status or job log XML (root element root): every table with its columns in their order, repeats
# dropped (tables: name columns ...), so that a
# table without rows, an empty queue, still reaches the reader's DataSet. Cassette and QueueItem rows sit
# in a Cassettes and a Queue element.
proc raldezaXmlSchema {root tables} {
    set xml "<xs:schema id=\"$root\" xmlns=\"\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"\
        xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\">\n<xs:element name=\"$root\" msdata:IsDataSet=\"true\">\
        <xs:complexType><xs:choice minOccurs=\"0\" maxOccurs=\"unbounded\">\n"
    foreach {name columns} $tables {
        set element "<xs:element name=\"$name\" minOccurs=\"0\" maxOccurs=\"unbounded\"><xs:complexType>"
        set done {}
        foreach column $columns {
            if {$column ni $done} {
                lappend done $column
                append element "<xs:attribute name=\"$column\" type=\"xs:string\"/>"
            }
        }
        append element "</xs:complexType></xs:element>"
        if {[dict exists {Cassette Cassettes QueueItem Queue} $name]} {
            set element "<xs:element name=\"[dict get {Cassette Cassettes QueueItem Queue} $name]\"><xs:complexType><xs:sequence>$element</xs:sequence></xs:complexType></xs:element>"
        }
        append xml $element \n
    }
    return "$xml</xs:choice></xs:complexType></xs:element>\n</xs:schema>\n"
}

proc raldeza_saveXmlStatus {file} {
    set dir [raldezaPrinter $::connectedIP]
    if {$dir eq ""} {
        return [raldezaUnable $::connectedIP]
    }
    if {![file isfile [file join $dir status]]} {
        return "Error: Not responding"
    }
    set blocks [raldezaReadStatus $dir]
    set general [raldezaFlat [dict get $blocks general]]
    set state [expr {[dict exists $general modelerStatus] ? [dict get $general modelerStatus] : ""}]
    set building [expr {$state in {Building Pause {Part Done} {Pending Start} {Auto Changeover} CoolDown {Out of Material}}}]

    # Spools: the first half hold model, the second half support material.
    set cassettes {}
    if {[dict exists $blocks cassette]} {
        foreach c [dict get $blocks cassette] {
            lappend cassettes [raldezaFlat $c]
        }
    }
    set spool {0.0 0.0}
    set matl {{} {}}
    set half [expr {[llength $cassettes] / 2}]
    for {set i 0} {$i < [llength $cassettes]} {incr i} {
        set c [lindex $cassettes $i]
        set side [expr {$i < max($half, 1) ? 0 : 1}]
        if {[dict exists $c remainingMatl]} {
            lset spool $side [expr {[lindex $spool $side] + [dict get $c remainingMatl]}]
        }
        if {[lindex $matl $side] eq "" && [dict exists $c name]} {
            lset matl $side [dict get $c name]
        }
    }
    set extracted [dict create currentModelerIP $::connectedIP modelerState $state statusExplanation $state \
        queueIndexAdjust $building modelMaterialName [lindex $matl 0] supportMaterialName [lindex $matl 1] \
        modelMatlRemainingSpool [lindex $spool 0] supportMatlRemainingSpool [lindex $spool 1]]

    # Queue rows: the building job first, then the queue, each with the material left after it and its end.
    set jobs {}
    if {$building && [dict exists $blocks currentJob]} {
        lappend jobs [raldezaFlat [dict get $blocks currentJob]]
    }
    foreach item [raldezaQueue $blocks] {
        lappend jobs [raldezaFlat $item]
    }
    set time [expr {[dict exists $general serverTime] ? [dict get $general serverTime] : [clock seconds]}]
    if {$building && [dict exists $general elapsedBuildTime]} {
        set time [expr {$time - [dict get $general elapsedBuildTime]}]
    }
    set queueColumns {warning jobName jobid owner submitTime estimatedBuildTime partTip supportTip partMatlName supportMatlName
        partTotalMatl supportTotalMatl pack remainingPart remainingSupport completetime}
    set rows ""
    set i 0
    foreach job $jobs {
        set row [dict create warning [expr {$i == 0 && $building ? "01:Active" : ""}]]
        foreach key [lrange $queueColumns 1 end-3] {
            dict set row $key [expr {[dict exists $job $key] ? [dict get $job $key] : ""}]
        }
        foreach side {0 1} total {partTotalMatl supportTotalMatl} used {partConsumed supportConsumed} {
            set need [expr {[string is double -strict [dict get $row $total]] ? [dict get $row $total] : 0}]
            if {[dict exists $job $used]} {
                set need [expr {max($need - [dict get $job $used], 0)}]
            }
            lset spool $side [expr {max([lindex $spool $side] - $need, 0)}]
        }
        dict set row remainingPart [lindex $spool 0]
        dict set row remainingSupport [lindex $spool 1]
        set estimate [dict get $row estimatedBuildTime]
        incr time [expr {[string is integer -strict $estimate] ? $estimate : 0}]
        dict set row completetime $time
        append rows [raldezaXmlElement QueueItem $row]
        incr i
    }

    set body [raldezaXmlElement ExtractedStatus $extracted][raldezaXmlElement General $general]
    set tables [list ExtractedStatus [dict keys $extracted] General [dict keys $general]]
    foreach {name block} $blocks {
        if {$name ni {general cassette previousJob currentJob queue}} {
            set name [expr {$name eq "mariner" ? "Mariner" : $name}]
            append body [raldezaXmlElement $name [raldezaFlat $block]]
            lappend tables $name [dict keys [raldezaFlat $block]]
        }
    }
    append body "<Cassettes>\n"
    set columns {}
    foreach c $cassettes {
        append body [raldezaXmlElement Cassette $c]
        lappend columns {*}[dict keys $c]
    }
    append body "</Cassettes>\n"
    lappend tables Cassette $columns
    foreach {name element} {currentJob MachineStatusCurrentJob previousJob MachineStatusPreviousJob} {
        if {[dict exists $blocks $name]} {
            append body [raldezaXmlElement $element [raldezaFlat [dict get $blocks $name]]]
            lappend tables $element [dict keys [raldezaFlat [dict get $blocks $name]]]
        }
    }
    append body "<Queue>\n$rows</Queue>\n"
    lappend tables QueueItem $queueColumns
    set xml "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Status>\n[raldezaXmlSchema Status $tables]$body</Status>\n"
    set f [open $file w]
    fconfigure $f -encoding utf-8
    puts -nonewline $f $xml
    close $f
    return ""
}

# The other command sets of this engine: spdq_*.tcl beside this file.
raldezaSourceParts spdq
